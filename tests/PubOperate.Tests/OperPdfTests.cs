/*
 * Runs Program.Main and OperPdf.pdfwater on PDFs built for each test, then reopens the output with
 * iTextSharp to check page count, file size and which pages carry the stamp text. As the calls use
 * it, Main takes input, output, a number, a password, the stamp text and a page count, returning 0
 * on success and -1 on failure.
 */
using System;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SkiaSharp;
using Xunit;

namespace PubOperate.Tests;

public class OperPdfTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test writes in.pdf and out.pdf in its own
    /// directory.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;

    // Pages showing one noisy JPEG, encrypted if a password is given.
    private string MakePdf(int pageCount, string password = null)
    {
        // Random pixels with seed 1 give a large JPEG at quality 100 that shrinks a lot when
        // re-encoded, which the size check in the first test relies on.
        var pixels = new byte[300 * 300 * 4];
        new Random(1).NextBytes(pixels);
        using var jpeg = SKImage.FromPixelCopy(new SKImageInfo(300, 300, SKColorType.Rgb888x), pixels).Encode(SKEncodedImageFormat.Jpeg, 100);
        var path = Path.Combine(dir, "in.pdf");
        using var stream = File.Create(path);
        var document = new Document();
        var writer = PdfWriter.GetInstance(document, stream);
        if (password != null)
        {
            // The same password serves as user and owner password, with permission flags 0.
            writer.SetEncryption(true, password, password, 0);
        }

        document.Open();
        var image = Image.GetInstance(jpeg.ToArray());
        for (var i = 0; i < pageCount; i++)
        {
            document.NewPage();
            document.Add(image);
        }

        document.Close();
        return path;
    }

    /// <summary>
    /// Latin1 maps each byte to one char, so the raw content stream can be searched for the literal
    /// string the stamp's text operator writes.
    /// </summary>
    private static bool Stamped(PdfReader reader, int page) => Encoding.Latin1.GetString(reader.GetPageContent(page)).Contains("(WATERMARK)");

    [Fact]
    public void MainCompressesAndStampsTheFirstPages()
    {
        var input = MakePdf(3);
        var output = Path.Combine(dir, "out.pdf");

        // With "2" as the last argument only pages 1 and 2 of the three get the stamp.
        Assert.Equal(0, Program.Main(new[] { input, output, "10", "", "WATERMARK", "2" }));
        var reader = new PdfReader(output);
        Assert.Equal(3, reader.NumberOfPages);
        Assert.True(new FileInfo(output).Length < new FileInfo(input).Length / 2);
        Assert.True(Stamped(reader, 1) && Stamped(reader, 2) && !Stamped(reader, 3));
    }

    [Fact]
    public void MainOpensAnEncryptedInputOnlyWithItsPasswordAndFailsOnBadArguments()
    {
        var input = MakePdf(1, "secret");
        var output = Path.Combine(dir, "out.pdf");

        Assert.Equal(0, Program.Main(new[] { input, output, "50", "secret" }));
        Assert.Equal(1, new PdfReader(output).NumberOfPages);
        // A wrong password, a missing file and a non-numeric third argument each make Main return
        // -1.
        Assert.Equal(-1, Program.Main(new[] { input, output, "50", "wrong" }));
        Assert.Equal(-1, Program.Main(new[] { "none.pdf", output, "50" }));
        Assert.Equal(-1, Program.Main(new[] { input, output, "high", "secret" }));
    }

    [Fact]
    public void PdfwaterStampsEveryPageAndFailsOnAMissingFile()
    {
        var output = Path.Combine(dir, "out.pdf");
        var operPdf = new OperPdf();

        Assert.Equal(0, operPdf.pdfwater(MakePdf(2), output, null, "WATERMARK"));
        var reader = new PdfReader(output);
        Assert.True(Stamped(reader, 1) && Stamped(reader, 2));
        Assert.Equal(-1, operPdf.pdfwater("none.pdf", output, null, "WATERMARK"));
    }
}

// Stand-in for Aspose.PDF (a paid library not served here): the members that src/ calls, done with iTextSharp and SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SkiaSharp;

namespace Aspose.Pdf;

public class License
{
    /// <summary>
    /// In this stub every call throws, whatever name is given, whereas Aspose.PDF's License loads
    /// the named licence and throws only when it cannot be found or read as a valid licence.
    /// </summary>
    public void SetLicense(string licenseName)
    {
        throw new InvalidOperationException("this stand-in accepts no licence");
    }
}

public enum HorizontalAlignment
{
    Center
}

public enum VerticalAlignment
{
    Center
}

public class Page
{
    internal readonly PdfReader Reader;
    internal readonly int Number;
    internal readonly List<TextStamp> Stamps = new();

    internal Page(PdfReader reader, int number)
    {
        Reader = reader;
        Number = number;
    }

    public void AddStamp(TextStamp textStamp) => Stamps.Add(textStamp);
}

public class PageCollection
{
    internal readonly List<Page> Items = new();

    public int Count => Items.Count;

    public Page this[int index] => Items[index - 1];

    public void Add(Page page) => Items.Add(page);
}

public class Document : IDisposable
{
    public class OptimizationOptions
    {
        // PdfCopy writes only what the pages use, with the fonts as they are.
        public bool LinkDuplcateStreams { get; set; }
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool AllowReusePageContent { get; set; }
        public bool UnembedFonts { get; set; }
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
    }

    private OptimizationOptions options = new();

    public PageCollection Pages { get; } = new();

    public Document()
    {
    }

    public Document(string filename, string password)
    {
        var reader = new PdfReader(File.ReadAllBytes(filename), Encoding.UTF8.GetBytes(password));
        for (var i = 1; i <= reader.NumberOfPages; i++)
        {
            Pages.Add(new Page(reader, i));
        }
    }

    public void OptimizeResources(OptimizationOptions optimizationOptions) => options = optimizationOptions;

    public void Save(string outputFileName)
    {
        foreach (var pageReader in Pages.Items.Select(p => p.Reader).Distinct())
        {
            CompressStreams(pageReader);
        }

        using var stream = new FileStream(outputFileName, FileMode.Create);
        var document = new iTextSharp.text.Document();
        var copy = options.LinkDuplcateStreams ? new PdfSmartCopy(document, stream) : new PdfCopy(document, stream);
        copy.SetFullCompression();
        document.Open();
        foreach (var page in Pages.Items)
        {
            var imported = copy.GetImportedPage(page.Reader, page.Number);
            var pageStamp = copy.CreatePageStamp(imported);
            foreach (var textStamp in page.Stamps)
            {
                textStamp.Draw(textStamp.Background ? pageStamp.GetUnderContent() : pageStamp.GetOverContent(),
                    page.Reader.GetCropBox(page.Number));
            }

            pageStamp.AlterContents();
            copy.AddPage(imported);
        }

        document.Close();
    }

    // Deflates unfiltered streams and, with CompressImages, re-encodes JPEG images.
    private void CompressStreams(PdfReader pageReader)
    {
        for (var i = 1; i < pageReader.XrefSize; i++)
        {
            if (!(pageReader.GetPdfObject(i) is PrStream pdfStream))
            {
                continue;
            }

            var filter = PdfReader.GetPdfObject(pdfStream.Get(PdfName.Filter));
            if (filter is PdfArray filters && filters.Size == 1)
            {
                filter = filters[0];
            }

            if (filter == null)
            {
                pdfStream.SetData(PdfReader.GetStreamBytesRaw(pdfStream), true);
            }
            else if (options.CompressImages && PdfName.Dctdecode.Equals(filter) && PdfName.Image.Equals(pdfStream.Get(PdfName.Subtype))
                && !PdfName.Devicecmyk.Equals(PdfReader.GetPdfObject(pdfStream.Get(PdfName.Colorspace))))
            {
                var jpeg = PdfReader.GetStreamBytesRaw(pdfStream);
                using var bitmap = SKBitmap.Decode(jpeg);
                using var encoded = bitmap?.Encode(SKEncodedImageFormat.Jpeg, options.ImageQuality);
                if (encoded != null && encoded.Size < jpeg.Length)
                {
                    pdfStream.SetData(encoded.ToArray(), false);
                    pdfStream.Put(PdfName.Filter, PdfName.Dctdecode);
                }
            }
        }
    }

    public void FreeMemory() => Pages.Items.Clear();

    public void Dispose() => FreeMemory();
}

public class TextStamp
{
    private readonly Facades.FormattedText formattedText;
    internal bool Background;

    public TextStamp(Facades.FormattedText formattedText) => this.formattedText = formattedText;

    public double Opacity { get; set; } = 1;

    public double RotateAngle { get; set; }

    public HorizontalAlignment HorizontalAlignment { get; set; }

    public VerticalAlignment VerticalAlignment { get; set; }

    // Draws the text rotated about the box's centre; the baseline sits a third of the size below it.
    internal void Draw(PdfContentByte content, Rectangle box)
    {
        var size = formattedText.TextSize;
        var angle = RotateAngle * Math.PI / 180;
        content.SaveState();
        content.SetGState(new PdfGState { FillOpacity = (float)Opacity });
        content.BeginText();
        content.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.MACROMAN, false), size);
        content.SetColorFill(new BaseColor(formattedText.TextColor));
        content.ShowTextAligned(Element.ALIGN_CENTER, formattedText.Text,
            (box.Left + box.Right) / 2 + size / 3 * (float)Math.Sin(angle),
            (box.Bottom + box.Top) / 2 - size / 3 * (float)Math.Cos(angle), (float)RotateAngle);
        content.EndText();
        content.RestoreState();
    }
}

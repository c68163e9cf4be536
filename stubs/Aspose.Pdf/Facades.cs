// Stand-in for the Facades of Aspose.PDF (a paid library not served here): the members that src/ calls.
using System.Drawing;

namespace Aspose.Pdf.Facades;

public enum FontStyle
{
    Helvetica
}

public enum EncodingType
{
    Macroman
}

public class FormattedText
{
    internal readonly string Text;
    internal readonly Color TextColor;
    internal readonly float TextSize;

    // Helvetica in MacRoman is the only font; no background is drawn.
    public FormattedText(string text, Color textColor, Color backColor, FontStyle fontStyle,
        EncodingType encodingType, bool embed, float textSize)
    {
        Text = text;
        TextColor = textColor;
        TextSize = textSize;
    }
}

public class Stamp
{
    internal FormattedText Logo;

    public bool IsBackground { get; set; }

    public float Opacity { get; set; } = 1;

    public float Rotation { get; set; }

    public void BindLogo(FormattedText formattedText) => Logo = formattedText;
}

public class PdfFileStamp
{
    private readonly Document document;

    public PdfFileStamp(Document srcDoc) => document = srcDoc;

    // TextStamp draws it on every page when the document is saved.
    public void AddStamp(Stamp stamp)
    {
        foreach (var page in document.Pages.Items)
        {
            page.AddStamp(new TextStamp(stamp.Logo) { Opacity = stamp.Opacity, RotateAngle = stamp.Rotation, Background = stamp.IsBackground });
        }
    }

    public void Save(string destFile) => document.Save(destFile);

    public void Close() => document.Dispose();
}

// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZvitShared.DocumentEngine;

namespace DMF.DocEngine
{
    /// <summary>
    /// Lays a document out from its RTF template and draws its pages. The template's text (read
    /// through a RichTextBox) gets the provider's values in place of its #NAME# placeholders and is
    /// laid out line by line, word-wrapped, on A4 pages with 20 mm margins; the signer pictures follow
    /// the text on the last page when the provider asks for them.
    /// </summary>
    public class Renderer : IDisposable
    {
        private const float PaperWidthInch = 210 / 25.4f;
        private const float PaperHeightInch = 297 / 25.4f;
        private const float MarginInch = 20 / 25.4f;

        private Font _Font;
        private FormattedValuesProviderBase _Provider;
        private string _Text;
        private int _Dpi;

        public bool ForPrint { get; set; }

        public bool ReadOnly { get; set; }

        public List<RenderedPage> Pages { get; } = new List<RenderedPage>();

        public int PageCount => Pages.Count;

        /// <summary>The pages drawn by the last Draw call.</summary>
        public List<Bitmap> RenderedBitmaps { get; } = new List<Bitmap>();

        public void LoadTemplate(FormattedValuesProviderBase provider, TextReader template, int dpi)
        {
            _Provider = provider;
            _Dpi = dpi;
            // A 10 pt font sized in pixels at the render DPI, so that measuring and drawing agree on
            // any Graphics (Mono measures point-sized fonts at the screen's DPI).
            _Font = new Font("Times New Roman", 10f * dpi / 72f, GraphicsUnit.Pixel);
            using (RichTextBox rtb = new RichTextBox())
            {
                rtb.Rtf = template.ReadToEnd();
                _Text = rtb.Text;
            }
            foreach (KeyValuePair<string, string> value in provider.TempStorage)
                _Text = _Text.Replace("#" + value.Key + "#", value.Value);
        }

        public void Render()
        {
            Pages.Clear();
            PageSize size = new PageSize
            {
                PaperWidth = PaperWidthInch * _Dpi,
                PaperHeight = PaperHeightInch * _Dpi,
                MarginLeft = MarginInch * _Dpi,
                MarginTop = MarginInch * _Dpi
            };
            float width = size.PaperWidth - 2 * size.MarginLeft;
            int linesPerPage;
            List<string> lines = new List<string>();
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                bmp.SetResolution(_Dpi, _Dpi);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.PageUnit = GraphicsUnit.Pixel;
                    linesPerPage = Math.Max(1, (int)((size.PaperHeight - 2 * size.MarginTop) / _Font.GetHeight(g)));
                    foreach (string paragraph in _Text.Replace("\r", string.Empty).Split('\n'))
                        WrapLine(g, paragraph, width, lines);
                }
            }
            RenderedPage page = null;
            foreach (string line in lines)
            {
                if (page == null || page.Lines.Count == linesPerPage)
                {
                    page = new RenderedPage { PageSize = size };
                    Pages.Add(page);
                }
                page.Lines.Add(line);
            }
            if (page == null)
                Pages.Add(new RenderedPage { PageSize = size });
        }

        /// <summary>Draws count pages from the zero-based index into RenderedBitmaps.</summary>
        public void Draw(int pageIndex, int count)
        {
            RenderedBitmaps.Clear();
            for (int i = pageIndex; i < pageIndex + count && i < Pages.Count; i++)
            {
                PageSize size = Pages[i].PageSize;
                Bitmap bmp = new Bitmap((int)size.PaperWidth, (int)size.PaperHeight);
                bmp.SetResolution(_Dpi, _Dpi);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.PageUnit = GraphicsUnit.Pixel;
                    g.Clear(Color.White);
                    float y = size.MarginTop;
                    float lineHeight = _Font.GetHeight(g);
                    foreach (string line in Pages[i].Lines)
                    {
                        g.DrawString(line, _Font, Brushes.Black, size.MarginLeft, y);
                        y += lineHeight;
                    }
                    if (i == Pages.Count - 1 && _Provider.PrintSignImages && _Provider.SignerImages != null)
                    {
                        float x = size.MarginLeft;
                        foreach (Image image in _Provider.SignerImages)
                        {
                            g.DrawImage(image, x, y);
                            x += image.Width;
                        }
                    }
                }
                RenderedBitmaps.Add(bmp);
            }
        }

        private void WrapLine(Graphics g, string text, float width, List<string> lines)
        {
            string line = string.Empty;
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && g.MeasureString(candidate, _Font).Width > width)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                {
                    line = candidate;
                }
            }
            lines.Add(line);
        }

        public void Dispose()
        {
            foreach (Bitmap bmp in RenderedBitmaps)
                bmp.Dispose();
            _Font?.Dispose();
        }
    }
}

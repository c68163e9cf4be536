/*
 * Opens a PDF from disk, with a password if one is given, and writes either a watermarked copy or
 * a compressed copy using Aspose.Pdf. Constructing OperPdf loads the Aspose license once per
 * process, guarded by a static flag, before either operation is called. pdfwater stamps rotated
 * semi-transparent text through the Facades stamping API. pdfCompress copies each page into a new
 * document, stamping the first pages on the way, then optimizes images and shared streams before
 * saving. Both return 0 on success and -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using PubMethod;

namespace PubOperate
{
    public class OperPdf
    {
        /// <summary>
        /// Set only after SetLicense succeeds, so a failed load is tried again the next time an
        /// OperPdf is constructed.
        /// </summary>
        static bool bInitAspose;
        public OperPdf()
        {
            License();
        }

        public int pdfwater(string filesPath, string outFile, string filePwd, string waterTxt)
        {
            Document doc;
            try
            {
                if (!File.Exists(filesPath))
                {
                    Console.WriteLine("文件不存在");
                    return -1;
                }

                // A null or empty password becomes an empty string, so unprotected files open
                // through the same constructor.
                doc = new Document(filesPath, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
            }
            catch
            {
                Console.WriteLine("文件无法打开");
                return -1;
            }

            try
            {
                PdfFileStamp pdfFileStamp = new PdfFileStamp(doc);
                Aspose.Pdf.Facades.Stamp stamp = new Aspose.Pdf.Facades.Stamp();
                // The stamp text is 30-point blue Helvetica on a transparent background with
                // Macroman encoding.
                stamp.BindLogo(new FormattedText(waterTxt, System.Drawing.Color.Blue, System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica, Aspose.Pdf.Facades.EncodingType.Macroman, true, 30));
                stamp.IsBackground = false;
                stamp.Opacity = 0.5F;
                stamp.Rotation = 45;
                pdfFileStamp.AddStamp(stamp);
                pdfFileStamp.Save(outFile);
                pdfFileStamp.Close();
            }
            catch
            {
                Console.WriteLine("设置水印失败。");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 压缩PDF文件的大小
        /// </summary>
        /// <param name="filesPath"></param>
        /// <param name="outFile"></param>
        /// <param name="Quality">压缩系数</param>
        /// <param name="filePwd">密码</param>
        /// <param name="waterTxt">水印文字</param>
        /// <param name="waterPageNum">水印前多少页</param>
        /// <returns>0：成功；-1：失败</returns>
        //压缩PDF文件的大小
        public int pdfCompress(string filesPath, string outFile, string Quality, string filePwd, string waterTxt, int waterPageNum)
        {
            // The outer try turns exceptions outside the page loop, such as a failing int.Parse of
            // Quality or a failed save, into -1.
            try
            {
                Document doc;
                try
                {
                    if (!File.Exists(filesPath))
                    {
                        Console.WriteLine("文件不存在");
                        return -1;
                    }

                    doc = new Document(filesPath, string.IsNullOrEmpty(filePwd) ? "" : filePwd);
                }
                catch
                {
                    Console.WriteLine("文件无法打开");
                    return -1;
                }

                Document pdfDoc = new Document();
                var pCnt = doc.Pages.Count;
                List<int> pageNumbers = new List<int>();
                // Aspose page collections are 1-based, so the list holds 1 to Count while the loop
                // below indexes it from 0.
                for (int i = 1; i <= pCnt; i++)
                {
                    pageNumbers.Add(i);
                }

                // One stamp instance is reused for every stamped page; it stays null when waterTxt
                // is empty, which turns stamping off.
                TextStamp textStamp = null;
                if (!string.IsNullOrEmpty(waterTxt))
                {
                    textStamp = new TextStamp(new FormattedText(waterTxt,
                        System.Drawing.Color.Blue, System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica,
                        Aspose.Pdf.Facades.EncodingType.Macroman, true, 50));
                    textStamp.Opacity = 0.5;
                    textStamp.RotateAngle = 45;
                    textStamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                    textStamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                }

                for (var i = 0; i < pageNumbers.Count; i++)
                {
                    try
                    {
                        var pageInx = pageNumbers[i];
                        // Because i is 0-based, i < waterPageNum stamps exactly the first
                        // waterPageNum pages: with 2 on a 5-page file, pages 1 and 2 are stamped,
                        // and with 0 or less none are.
                        if (textStamp != null && i < waterPageNum)
                        {
                            doc.Pages[pageInx].AddStamp(textStamp);
                        }

                        // The stamp is added to the source page before the copy, so the page
                        // placed in pdfDoc carries the watermark.
                        pdfDoc.Pages.Add(doc.Pages[pageInx]);
                    }
                    catch
                    {
                        // A failure on any page abandons the whole run without writing an output
                        // file.
                        return -1;
                    }

                    PubMethod.pubMethod.memoryDispose(this);
                }

                Document.OptimizationOptions ops = new Document.OptimizationOptions();
                ops.LinkDuplcateStreams = true;
                ops.RemoveUnusedObjects = true;
                ops.RemoveUnusedStreams = true;
                ops.AllowReusePageContent = true;
                ops.UnembedFonts = false;
                ops.CompressImages = true;
                // Quality must parse as an integer.
                ops.ImageQuality = int.Parse(Quality);

                // Optimization runs on the new document only after every page has been copied in.
                pdfDoc.OptimizeResources(ops);
                pdfDoc.Save(outFile);
                pdfDoc.FreeMemory();
                pdfDoc.Dispose();

                PubMethod.pubMethod.memoryDispose(this);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        //测试aspose license文件是否有效
        public static void License()
        {
            if (!bInitAspose)
            {
                // The license file is looked for in the application's base directory.
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aspose.Total.lic");
                try
                {
                    Aspose.Pdf.License license = new Aspose.Pdf.License();
                    license.SetLicense(file);
                    bInitAspose = true;
                }
                catch (Exception ex)
                {
                    // The failure is only printed, so the caller carries on without a loaded
                    // license.
                    Console.WriteLine(string.Format("{0}：加载证书时：{1}{2}", DateTime.Today, ex.Message, ex.StackTrace));
                }
            }
        }
    }
}

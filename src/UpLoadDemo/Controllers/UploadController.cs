/*
 * Takes an image sent as a base64 data URL in the "ImageData" form field and works out its type
 * from the data-URL prefix. It decodes the bytes and re-saves them as that format under a monthly
 * folder in "/Uploads". It returns JSON with two keys: "Msg" holds the result text, and "Url"
 * holds the relative path on success or an empty string on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace UpLoadDemo.Controllers
{
    public class UploadController : Controller
    {
        [HttpPost]
        public JsonResult ImageAct(FormCollection FC)
        {
            var strBase64 = FC["ImageData"];
            var ht = new Hashtable();
            if (string.IsNullOrEmpty(strBase64))
            {
                ht.Add("Msg", "请选择要上传的JPG/PNG图片！");
                ht.Add("Url", "");
                return Json(ht);
            }

            #region 格式验证

            IList<KeyValuePair<string, string>> fileTypes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>("data:image/jpeg;base64,",".jpg"),
                new KeyValuePair<string,string>("data:image/png;base64,",".png"),
                new KeyValuePair<string,string>("data:image/gif;base64,",".gif"),
            };
            var strFileType = string.Empty;
            foreach (var item in fileTypes)
            {
                // The match is exact and case-sensitive, so a prefix such as
                // "data:image/jpg;base64," matches nothing and the image is rejected.
                if (strBase64.StartsWith(item.Key))
                {
                    strFileType = item.Value;
                    // Only the raw base64 payload may remain here, or Convert.FromBase64String
                    // below would fail.
                    strBase64 = strBase64.Substring(item.Key.Length);//将,号及前面的无用字符串去掉
                    break;
                }
            }
            if (string.IsNullOrEmpty(strFileType))
            {
                ht.Add("Msg", "仅支持JPG/PNG/GIF类型图片文件！");
                ht.Add("Url", "");
                return Json(ht);
            }

            #endregion

            // With the hyphens removed, the GUID gives 32 hex characters plus the extension, such
            // as "…e1.png".
            var fileName = Guid.NewGuid().ToString().Replace("-", "") + strFileType;

            #region 创建文件夹

            // The six-digit year-and-month name starts a new folder each month, and the folder is
            // created on first use.
            string strPath = string.Format("/Uploads/{0}/", DateTime.Now.ToString("yyyyMM"));
            var saveFilePath = Server.MapPath(strPath);
            if (!Directory.Exists(saveFilePath))
            {
                Directory.CreateDirectory(saveFilePath);
            }

            #endregion

            // These keys must match the extensions in fileTypes, because a missing key would throw
            // KeyNotFoundException, which the catch below does not handle.
            var formats = new Dictionary<string, ImageFormat> { { ".jpg", ImageFormat.Jpeg }, { ".png", ImageFormat.Png }, { ".gif", ImageFormat.Gif } };
            byte[] arr;
            try
            {
                arr = Convert.FromBase64String(strBase64);
                using (var ms = new MemoryStream(arr))
                {
                    // The Bitmap constructor throws ArgumentException for bytes that are not an
                    // image, and bad base64 throws FormatException; both go to the failure reply.
                    using (var bmp = new Bitmap(ms))
                    {
                        //按扩展名对应的格式保存
                        bmp.Save(saveFilePath + fileName, formats[strFileType]);
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                ht.Add("Msg", "仅支持JPG/PNG/GIF类型图片文件！");
                ht.Add("Url", "");
                return Json(ht);
            }

            //计算图片大小
            var fileSize = (long)Math.Ceiling(arr.Length / (decimal)1024);
            // The size is the decoded input length rounded up to whole kilobytes, so 1500 bytes
            // gives 2KB; the saved file may differ.
            ht.Add("Msg", "图片上传成功！" + fileSize + "KB");
            ht.Add("Url", strPath + fileName);
            return Json(ht);
        }
    }
}

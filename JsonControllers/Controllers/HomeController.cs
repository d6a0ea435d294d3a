/*
 * Moves tagged media records from a remote API into a database, and from the database into a JSON
 * file that the index page reads. ReadInstagramRecord fetches recent items for one tag, stores
 * those whose id is not already in the table, and redirects to Index with the count in TempData.
 * UpdateJson reads approved rows, numbers them from 1, and overwrites the JSON file under
 * ~/JsonData. Index only reads that file, so the page shows the database as of the last UpdateJson
 * call.
 */
using JsonEntity;
using JsonEntity.Context;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;

namespace Json.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            // On first run the folder and an empty file are created so the reader below finds a
            // file; empty text deserializes to null.
            if (!Directory.Exists(Server.MapPath("~/JsonData")))
            {
                Directory.CreateDirectory(Server.MapPath("~/JsonData"));
                System.IO.File.WriteAllText(Server.MapPath("~/JsonData/InstagramData.json"), null);
            }
            StreamReader sr = new StreamReader(Server.MapPath("~/JsonData/InstagramData.json"));
            string json = sr.ReadToEnd();
            sr.Close();
            var photo = JsonConvert.DeserializeObject<List<Instagram>>(json);
            // A null result, as from the empty file, leaves ViewData["InstagramData"] unset, so
            // the view must cope without it.
            if (photo != null)
            {
                ViewData["InstagramData"] = photo.ToList();
            }
            return View();
        }
        public ActionResult ReadInstagramRecord()
        {
            // Counts only newly saved records; items skipped as duplicates below do not raise it.
            var InstagramDataCount = 0;
            try
            {
                // The base URL comes from the appSettings key InstagramApiUrl; the query asks for
                // up to 33 recent items for one tag.
                var request = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["InstagramApiUrl"] + "/v1/tags/ProudToBeIndian/media/recent?count=33&access_token=YOUR_ACCESS_TOKEN");     
                request.Method = "GET";
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var stream1 = response.GetResponseStream();
                    var sr = new StreamReader(stream1);
                    var content = sr.ReadToEnd();

                    // Parsed as dynamic, so a missing member such as data or user throws at
                    // runtime and ends in the catch block.
                    dynamic jsonResult = JsonConvert.DeserializeObject(content);
                    foreach (var data in jsonResult.data)
                    {
                        // A new context per item saves each record on its own, so a failure
                        // partway keeps the records already saved.
                        using (JsonContext objJsonRepository = new JsonContext())
                        {
                            var instagramData = new Instagram();
                            // Only a "video" is read from the videos branch; other types carry images.
                            string imageUrl = data.type == "video" ? data.videos.standard_resolution.url : data.images.standard_resolution.url;

                            // Posts without a caption leave Text null.
                            instagramData.Text = data.caption == null ? null : data.caption.text;
                            instagramData.InstagramId = data.id;
                            // UserName holds a profile URL built from the username, not the bare
                            // name.
                            instagramData.UserName = "https://www.instagram.com/" + data.user.username;
                            instagramData.CreateDate = DateTime.Now;
                            instagramData.ModifyDate = DateTime.Now;
                            instagramData.Status = "Approved";
                            instagramData.MediaType = data.type;
                            instagramData.MediaSharedeUrl = imageUrl;
                            instagramData.LinkUrl = data.link;
                            // Deduplicates by InstagramId; for example, an id already in the table
                            // makes the item skip the save and the count.
                            var checkDataAvailablity = objJsonRepository.ObjInstagramDatas.Where(s => s.InstagramId == instagramData.InstagramId).FirstOrDefault();
                            if (checkDataAvailablity != null)
                            {
                                continue;
                            }
                            objJsonRepository.ObjInstagramDatas.Add(instagramData);
                            objJsonRepository.SaveChanges();
                            InstagramDataCount = InstagramDataCount + 1;
                        }
                    }
                    sr.Close();
                    if (stream1 != null)
                        stream1.Close();
                }
                // TempData outlives the redirect, so Index can show how many records were added.
                TempData["CountData"] = InstagramDataCount;
                return RedirectToAction("Index");
            }
            catch (Exception ex)
            {
                // On any failure Index is rendered directly, without the list that the Index
                // action would load from the file.
                ViewBag.ErrorMessage = "Some exception occured" + ex;
                return View("Index");
            }
        }
        public ActionResult UpdateJson()
        {
            using (JsonContext InstagramDataContext = new JsonContext())
            {
                try
                {
                    IEnumerable<Instagram> InstagramData;

                    InstagramData = InstagramDataContext.ObjInstagramDatas.Where(x => x.Status == "Approved").ToList();
                    // Ids are reassigned by position, so the third approved row gets Id 3 whatever
                    // its database key; InstagramId is not copied into the output objects.
                    IEnumerable<Instagram> InstagramData2 = InstagramData.AsEnumerable().Where(x => x.Status == "Approved").Select((obj, index) => new Instagram
                    {
                        Text = obj.Text,
                        MediaSharedeUrl = obj.MediaSharedeUrl,
                        MediaType = obj.MediaType,
                        Status = obj.Status,
                        CreateDate = obj.CreateDate,
                        ModifyDate = obj.ModifyDate,
                        LinkUrl = obj.LinkUrl,
                        UserName = obj.UserName,
                        Id = index + 1,
                    });
                    var data = JsonConvert.SerializeObject(InstagramData2.ToList());
                    if (data != null)
                    {
                        if (!Directory.Exists(Server.MapPath("~/JsonData")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/JsonData"));
                        }
                    }
                    // Rewrites the whole file each time, so it holds exactly the current approved
                    // set.
                    System.IO.File.WriteAllText(Server.MapPath("~/JsonData/InstagramData.json"), data);
                    return RedirectToAction("Index");
                }

                catch (Exception)
                {

                    // Rethrows with the original stack, and the using block still disposes the
                    // context.
                    throw;
                }
            }

        }
    }
}

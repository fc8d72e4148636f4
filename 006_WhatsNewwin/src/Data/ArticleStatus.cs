/*
 * Keeps, per article id, whether the article is still new and whether it has been shown, and
 * round-trips that map through an XML file of ReadArticle records. Load and Save swallow every I/O
 * and serialization error, so a missing or unreadable file yields an empty map and a failed write
 * is lost without notice. Ids absent from the map read as new and not displayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace WhatsNew.win.Data
{
    public class ArticleStatus
    {
        Dictionary<Guid, Status> statusMap;

        private class Status
        {
            public bool IsNew { get; set; }
            public bool Displayed { get; set; }
        }

        public ArticleStatus()
        {
            statusMap = new Dictionary<Guid, Status>();
        }

        public static ArticleStatus Load(string path)
        {
            ArticleArray articlesStatus = null;
            try
            {
                using (var fs = new FileStream(path, FileMode.Open))
                {
                    var serializer = new XmlSerializer(typeof(ArticleArray));
                    articlesStatus = (ArticleArray)serializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
            }

            var result = new ArticleStatus();
            if (articlesStatus != null)
            {
                foreach (var read in articlesStatus.Articles)
                {
                    result.statusMap.Add(read.Guid, new Status { IsNew = read.IsNew, Displayed = read.Displayed});
                }
            }
            return result;
        }

        public void Save(string path)
        {
            try
            {
                var articlesStatusList = new List<ReadArticle>();
                foreach (var pair in statusMap)
                {
                    articlesStatusList.Add(new ReadArticle { Guid = pair.Key, IsNew = pair.Value.IsNew, Displayed = pair.Value.Displayed });
                }
                // The parent folder is created first, because FileMode.Create makes the file but
                // not its directory; an existing file is truncated and fully rewritten.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    var serializer = new XmlSerializer(typeof(ArticleArray));
                    var xmlArticleStatus =
                        new ArticleArray
                        {
                            Articles = articlesStatusList.ToArray()
                        };
                    serializer.Serialize(fs, xmlArticleStatus);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An id never recorded counts as new, so articles arriving in fresh content stay flagged
        /// until viewed.
        /// </summary>
        public bool IsNewArticle(Guid id)
        {
            Status status;
            if (!statusMap.TryGetValue(id, out status))
            {
                return true;
            }
            return status.IsNew;
        }

        /// <summary>
        /// Unknown ids count as not yet displayed, which is what lets an unseen startup article
        /// make News.HasImportantContent return true.
        /// </summary>
        public bool IsDisplayedArticle(Guid id)
        {
            Status status;
            if (!statusMap.TryGetValue(id, out status))
            {
                return false;
            }
            return status.Displayed;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated id, so each id may be added once
        /// per instance.
        /// </summary>
        public void AddReadArticle(Guid id, bool isNew, bool displayed)
        {
            statusMap.Add(id, new Status { IsNew = isNew, Displayed = displayed });
        }
    }
}

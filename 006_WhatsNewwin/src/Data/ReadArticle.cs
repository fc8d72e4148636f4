/*
 * Defines the XML record for one article's status, with the id and both flags stored as
 * attributes; ArticleArray is the serialized root wrapping the list.
 */
using System;
using System.Xml.Serialization;

namespace WhatsNew.win.Data
{
    public class ReadArticle
    {
        [XmlAttribute(AttributeName = "Guid")]
        public Guid Guid {get; set; }

        [XmlAttribute(AttributeName = "IsNew")]
        public bool IsNew { get; set; }

        [XmlAttribute(AttributeName = "Displayed")]
        public bool Displayed { get; set; }
    }

    public class ArticleArray
    {
        public ReadArticle[] Articles { get; set; }
    }
}

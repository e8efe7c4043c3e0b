/*
 * Supplies HTTP download and RSS parsing helpers for FreeRSSMuncher. getHTML fetches a URL as text
 * through the default proxy and never follows redirects. GetFeedFromHTML reads the channel fields
 * and the items from that text with XPath. CompareItems orders items by publish date for
 * List.Sort. The instance download methods swallow errors, while the static timeout overloads let
 * exceptions reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.XPath;
using System.Xml;

namespace Galrinor
{
    class Tools
    {
        /// <summary>
        /// Returns the response body as text, or an empty string on any failure, so callers see an
        /// empty feed rather than an exception.
        /// </summary>
        public string  getHTML(string URL)
        {
            try
            {
                System.Net.WebResponse Response = this.GetResponse(URL);
                
                if (Response == null)
                {
                    return "";
                }
                
                StreamReader SR = new StreamReader(Response.GetResponseStream());
                
                string Output = SR.ReadToEnd();
                Response.Close();
                
                return Output;
            }
            catch
            {
                return "";
            }
            
        }

        /// <summary>
        /// GET request that does not follow redirects, using the default proxy with the process's
        /// default credentials; returns null if the request throws.
        /// </summary>
        private WebResponse GetResponse(string url)
        {
            try
            {
                HttpWebRequest Request;

                Request = (HttpWebRequest)HttpWebRequest.Create(url);
                Request.Method = "GET";
                Request.AllowAutoRedirect = false;

                Request.Proxy = WebProxy.GetDefaultProxy();
                Request.Proxy.Credentials = CredentialCache.DefaultCredentials;

                return Request.GetResponse();
                
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Timeout overload; exceptions from the request or from reading the response are not
        /// caught here.
        /// </summary>
        public static string getHTML(string URL, int TimeOut)
        {

            System.Net.WebResponse Response = GetResponse(URL, TimeOut);

            if (Response == null)
            {
                return null;
            }

            StreamReader SR = new StreamReader(Response.GetResponseStream());

            string Output = SR.ReadToEnd();
            Response.Close();

            return Output;
        }

        private static WebResponse GetResponse(string url, int TimeOut)
        {

            HttpWebRequest Request;

            Request = (HttpWebRequest)HttpWebRequest.Create(url);
            // HttpWebRequest.Timeout is in milliseconds.
            Request.Timeout = TimeOut;
            Request.Method = "GET";
            Request.AllowAutoRedirect = false;

            Request.Proxy = WebProxy.GetDefaultProxy();
            Request.Proxy.Credentials = CredentialCache.DefaultCredentials;

            return Request.GetResponse();

        }

        /// <summary>
        /// Parses the text twice with separate readers: first for channel-level fields, then for
        /// each /rss/channel/item. Malformed or empty text throws from the XPathDocument
        /// constructor.
        /// </summary>
        public RSSFeed GetFeedFromHTML(string rssHTML)
        {
            RSSFeed Feed = new RSSFeed();
           

            XmlTextReader RSSReader = new XmlTextReader(new StringReader(rssHTML));
            RSSReader.EntityHandling = EntityHandling.ExpandEntities;
            // A null resolver keeps the reader from fetching external DTDs or entities while
            // internal entities are still expanded.
            RSSReader.XmlResolver = null;
            XPathDocument RSSDocument = new XPathDocument(RSSReader);
            XPathNavigator Navigator = RSSDocument.CreateNavigator();
            XPathExpression Expression = Navigator.Compile("/rss/channel");
            XPathNodeIterator Iterator = Navigator.Select(Expression);


            while (Iterator.MoveNext())
            {
                // The first child is handled before the MoveToNext loop because the loop only
                // visits the following siblings; when an element repeats, the later value wins.
                XPathNavigator Node = Iterator.Current.Clone();
                Node.MoveToFirstChild();
                switch (Node.LocalName)
                {
                    case "title":
                        Feed.Title = Node.Value;
                        break;
                    case "description":
                        Feed.Description = Node.Value;
                        break;
                    case "link":
                        Feed.Link = Node.Value;
                        break;

                }

                while (Node.MoveToNext())
                {
                    switch (Node.LocalName)
                    {
                        case "title":
                            Feed.Title = Node.Value;
                            break;
                        case "description":
                            Feed.Description = Node.Value;
                            break;
                        case "link":
                            Feed.Link = Node.Value;
                            break;
                    }

                }

            }


            XmlTextReader DataReader = new XmlTextReader(new StringReader(rssHTML));
            DataReader.EntityHandling = EntityHandling.ExpandEntities;
            DataReader.XmlResolver = null;
            XPathDocument DataDocument = new XPathDocument(DataReader);
            XPathNavigator DataNavigator = DataDocument.CreateNavigator();
            XPathExpression DataExpression = DataNavigator.Compile("/rss/channel/item");
            XPathNodeIterator DataIterator = DataNavigator.Select(DataExpression);

            //Go throught all the items
            while (DataIterator.MoveNext())
            {
                XPathNavigator Node = DataIterator.Current.Clone();

                Node.MoveToFirstChild();

                RSSItem Item = new RSSItem();

                switch (Node.LocalName)
                {
                    case "title":
                        Item.Title = Node.Value;
                        break;
                    case "description":
                        Item.Description = Node.Value;
                        break;
                    case "link":
                        Item.Link = Node.Value;
                        break;
                    case "pubDate":
                        DateTime theValue;

                        // In the first-child position a pubDate that cannot be parsed becomes the
                        // current time.
                        if (DateTime.TryParse(Node.Value, out theValue))
                        {
                            Item.PublishDate = theValue;

                        }
                        else
                        {
                            Item.PublishDate = DateTime.Now;
                        }

                        break;
                    case "image":
                        Item.ImageURL = Node.Value;
                        break;


                }

                while (Node.MoveToNext())
                {
                    switch (Node.LocalName)
                    {
                        case "title":
                            Item.Title = Node.Value;
                            break;
                        case "description":
                            Item.Description = Node.Value;
                            break;
                        case "link":
                            Item.Link = Node.Value;
                            break;
                        case "pubDate":
                            DateTime theValue;

                            if (DateTime.TryParse(Node.Value, out theValue))
                            {
                                Item.PublishDate = theValue;
                                          
                            }
                            else if (Feed.Items.Count > 0)
                            {
                                 Item.PublishDate = Feed.Items[Feed.Items.Count - 1].PublishDate.AddSeconds(10);
                            }
                            else
                            {
                                Item.PublishDate = DateTime.Now;
                            }

                            break;
                        case "image":
                            Item.ImageURL = Node.Value;
                            break;


                    }

                }

                Feed.Items.Add(Item);


            }



     

            return Feed;

        }

        /// <summary>
        /// Ascending by PublishDate, matching the Comparison&lt;RSSItem&gt; signature that
        /// List.Sort expects.
        /// </summary>
        public int  CompareItems(RSSItem x, RSSItem y)
        {
            return DateTime.Compare(x.PublishDate, y.PublishDate);
        }

 
        
    }
}

/*
 * A WebControl that merges up to four RSS feeds into one styled HTML list. On each render it
 * rebuilds the feed list from the four URL properties and downloads each feed, optionally through
 * the page cache. It parses each feed with Tools and pools every item, sorting them newest first.
 * It then asks a SOAP ad service for optional ad fragments and writes the title span, the item
 * list, a footer link and any bottom ad inside a one-cell table. All state lives in instance
 * fields that RenderContents resets and fills in order, and the helper methods read those fields
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Galrinor
{
    [
      ParseChildren(false),
      PersistChildren(false),
      ToolboxData("<{0}:FreeRssMuncher runat=server>\n</{0}:FreeRssMuncher>\n"),
	  ToolboxBitmap("D:\\valdania\\Galrinor\\rssfeed controls\\FreeRSSMuncher\\FreeRSSMuncher\\FreeRssMuncher\\FreeRSSMuncher.bmp")
    ]
    public class FreeRSSMuncher : WebControl
    {

        private bool _useBullets;
        private bool _showPublishDate;
        private bool _openLinksInNewWindow;
        private bool _enableRSSCaching;
        private string _title;

        private Color _titleColor = Color.Black;
        private Font _titleFont = new Font("Arial", 11);

        private Color _itemColor = Color.Black;
        private Font _itemFont = new Font("Arial", 9);
        
        /// <summary>
        /// List and bullet wrappers that GetItemsHTML sets on every call from UseBullets; they stay
        /// empty until it runs.
        /// </summary>
        private string HTMLListBegin = "";
        private string HTMLListEnd = "";

        private string HTMLBulletStart = "";
        private string HTMLBulletEnd = "";

        private int _maxItemsToDispaly = 7;

        /// <summary>
        /// Target attribute fragment that GetItemsHTML sets; GetBottomHTML reads it too, so when no
        /// items were fetched the footer link keeps whatever value an earlier render left, or none.
        /// </summary>
        private string HTMLOpenLinkInNewWindow = "";

        /// <summary>
        /// Set from the last feed parsed during render; GetTitleHTML and GetItemsHTML only test it
        /// for null.
        /// </summary>
        private RSSFeed MainFeed = new RSSFeed();
        /// <summary>
        /// Items pooled from every feed that downloaded and parsed, cleared at the start of each
        /// render by populateRSSList.
        /// </summary>
        private List<RSSItem> AllRSSItems = new List<RSSItem>();


        /// <summary>
        /// Raw text of the most recently fetched or cached feed, which is re-parsed after the loop.
        /// </summary>
        private string FeedHTML = "";
        private string MainHTML = "";

        /// <summary>
        /// Whole ad response before it is split into AdsHTML.
        /// </summary>
        private string entireAd = "";


        //[title,url,bottom ad part]
        private string[] AdsHTML = { "", "", "" };

        /// <summary>
        /// Lifetime in seconds of a cached feed text; 5*60 gives a five-minute absolute expiry.
        /// </summary>
        private double _rssCacheDuration = 5*60;

        [
           Bindable(true),
           Category("Appearance")
          ]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        
        [
           DefaultValue(""),
           Bindable(true),
           Category("Behavior")
        ]
        public bool EnableRSSCaching
        {
            get
            {
                return this._enableRSSCaching;
            }
            set
            {
                this._enableRSSCaching = value;
            }
        }



        /// <summary>
        /// Seconds added to the current time for the cache entry's absolute expiry; read only when
        /// EnableRSSCaching is true.
        /// </summary>
        [
           DefaultValue(""),
           Bindable(true),
           Category("Behavior")
          ]
        public double RSSCacheDuration
        {
            get
            {
                return this._rssCacheDuration;
            }
            set
            {
                this._rssCacheDuration = value;
            }
        }


        [
           DefaultValue(""),
           Bindable(true),
           Category("Behavior")
          ]
        public bool OpenLinksInNewWindow
        {
            get
            {
                return this._openLinksInNewWindow;
            }
            set
            {
                this._openLinksInNewWindow = value;
            }
        }

        [
           DefaultValue(false),
           Bindable(true),
           Category("Appearance")
          ]
        public bool ShowPublishDate
        {
            get
            {
                return this._showPublishDate;
            }
            set
            {
                this._showPublishDate = value;
            }
        }


        /// <summary>
        /// Upper bound on rendered items; the loop stops at the smaller of this and the pooled item
        /// count, so zero or a negative value renders no items.
        /// </summary>
        [
           DefaultValue(""),
           Bindable(true),
           Category("Data")
        ]
        public int MaxItemsToDispaly
        {
            get
            {
                return _maxItemsToDispaly;
            }
            set
            {
                 _maxItemsToDispaly = value;
            }
        }
  



        [
           DefaultValue(""),
           Bindable(true),
           Category("Appearance")
        ]
        public bool UseBullets
        {
            get
            {
                return this._useBullets;
            }
            set
            {
                this._useBullets = value;
            }
        }



        [
           DefaultValue(""),
           Bindable(true),
           Category("Appearance")
        ]
        public Font ItemFont
        {
            get
            {
                return _itemFont;
            }
            set
            {
                 _itemFont = value;
            }
        }

        [
           DefaultValue("black"),
           Bindable(true),
           Category("Appearance")
        ]
        public Color ItemColor
        {
            get
            {
                return _itemColor;
            }
            set
            {
                _itemColor = value;
            }
        }

        [
           DefaultValue(""),
           Bindable(true),
           Category("Appearance")
        ]
        public Font TitleFont
        {
            get
            {
                return _titleFont;
            }
            set
            {
                 _titleFont = value;
            }
        }

        [
           DefaultValue("black"),
           Bindable(true),
           Category("Appearance")
        ]
        public Color TitleColor
        {
            get
            {
                return _titleColor;
            }
            set
            {
                _titleColor = value;
            }
        }

        private string _rssFeedURLNo1;

        public string RssFeedURLNo1
        {
            get { return _rssFeedURLNo1; }
            set { _rssFeedURLNo1 = value; }
        }

        private string _rssFeedURLNo2;

        public string RssFeedURLNo2
        {
            get { return _rssFeedURLNo2; }
            set { _rssFeedURLNo2 = value; }
        }

        private string _rssFeedURLNo3;

        public string RssFeedURLNo3
        {
            get { return _rssFeedURLNo3; }
            set { _rssFeedURLNo3 = value; }
        }

        private string _rssFeedURLNo4;

        public string RssFeedURLNo4
        {
            get { return _rssFeedURLNo4; }
            set { _rssFeedURLNo4 = value; }
        }

        

        private List<RSSFeedInfo> _rssFeedsList = new List<RSSFeedInfo>();

        /// <summary>
        /// Rebuilt from RssFeedURLNo1 to RssFeedURLNo4 on each render, so a list assigned through
        /// this setter is replaced before it is read.
        /// </summary>
        [
          Bindable(true),
          Category("Appearance"),
          Description("Returns the collection of RSSFeedsInfo"),
          Browsable(false)
        ]
        public List<RSSFeedInfo> RSSFeedsList
        {
            get
            {
                return _rssFeedsList;
            }
            set
            {
                _rssFeedsList = value;
            }
        }


        /// <summary>
        /// Clears both the feed list and the pooled items, then adds one RSSFeedInfo for each
        /// non-null, non-empty URL property in the order No1 to No4; gaps are skipped, so No2
        /// becomes index 0 when No1 is empty.
        /// </summary>
        private void populateRSSList()
        {
            _rssFeedsList.Clear();
            AllRSSItems.Clear();

            if (_rssFeedURLNo1!=null && _rssFeedURLNo1 != "")
            {
                this._rssFeedsList.Add(new RSSFeedInfo(_rssFeedURLNo1));
            }

            if (_rssFeedURLNo2 != null && _rssFeedURLNo2 != "")
            {
                this._rssFeedsList.Add(new RSSFeedInfo(_rssFeedURLNo2));
            }

            if (_rssFeedURLNo3 != null && _rssFeedURLNo3 != "")
            {
                this._rssFeedsList.Add(new RSSFeedInfo(_rssFeedURLNo3));
            }

            if (_rssFeedURLNo4 != null && _rssFeedURLNo4 != "")
            {
                this._rssFeedsList.Add(new RSSFeedInfo(_rssFeedURLNo4));
            }

        }


        /// <summary>
        /// Builds MainHTML in a fixed order: feeds, sorted items, ads, title, items, footer. The
        /// footer is appended even when no feed is configured or none loads.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter output)
        {

            //Find all rss feeds
            populateRSSList();
      

            Tools MyTools = new Tools();

            MainHTML = "";


            if (RSSFeedsList.Count > 0 )
            {
         
                //Create individual objects for each feed
                foreach (RSSFeedInfo RSSInfo in this.RSSFeedsList)
                {
                    // With caching on, the key is "RSSFeedCache" plus the URL. What is cached is
                    // the raw feed text, so every request re-parses it.
                    if (this.EnableRSSCaching)
                    {
                        try
                        {
                            if (this.Page.Cache["RSSFeedCache" + RSSInfo.URL] != null)
                            {
                                FeedHTML = Page.Cache["RSSFeedCache"
                                              + RSSInfo.URL].ToString();

                                MainFeed = MyTools.GetFeedFromHTML(FeedHTML);
                                this.AllRSSItems.AddRange(MainFeed.Items);

                            }
                            else
                            {

                                FeedHTML = MyTools.getHTML(RSSInfo.URL);

                                // An empty string from a failed download is stored as well, and
                                // that feed then fails parsing until the entry expires.
                                Page.Cache.Insert("RSSFeedCache"
                                                             + RSSInfo.URL,
                                                             FeedHTML,
                                                             null, DateTime.Now.AddSeconds(this._rssCacheDuration),
                                                             Cache.NoSlidingExpiration);

                                MainFeed = MyTools.GetFeedFromHTML(FeedHTML);
                                this.AllRSSItems.AddRange(MainFeed.Items);



                            }

                        }
                        catch
                        {
                            // Any download or parse exception skips just this feed, leaving items
                            // from earlier feeds in the pool.
                            continue;
                        }
                    }
                    else
                    {//end of " if(this._enableCache)"

                        try
                        {
                            FeedHTML = MyTools.getHTML(RSSInfo.URL);

                            MainFeed = MyTools.GetFeedFromHTML(FeedHTML);
                            this.AllRSSItems.AddRange(MainFeed.Items);

                        }
                        catch
                        {
                            continue;
                        }
                    }
                }//end of "foreach (RSSFeedInfo RSSInfo in this.RSSFeedsList)"

                // CompareItems orders by ascending PublishDate, so reversing puts the newest item
                // first; items without a pubDate keep DateTime.MinValue and end up last.
                AllRSSItems.Sort(MyTools.CompareItems);
                AllRSSItems.Reverse();
    

                if (AllRSSItems.Count > 0) //Have we opened at least one good Feed
                {

                    //Try to include some ADs
                    try
                    {
                        // The ad call has a 10000 ms timeout. Any exception, including a request
                        // without an Accept-Language header, is swallowed, so the control renders
                        // without ads.
                        Galrinor.com.galrinor.AdService theAdService = new Galrinor.com.galrinor.AdService();
                        theAdService.Timeout = 10000;

                        //[title,url,bottom ad part]
                        this.entireAd = theAdService.GetAdHTML(
                                            Page.Request.ServerVariables["HTTP_HOST"],
                                            "frm 2.00",
                                             RSSFeedsList[0].URL,
                                            Page.Request.UserHostAddress,
                                            Page.Request.UserLanguages[0]);


                        if (entireAd != null && entireAd != "")
                        {
                            string[] newPart = { "<newpart>" };
                            // Splits on the literal "<newpart>" marker; AdsHTML otherwise keeps
                            // its three empty strings.
                            this.AdsHTML = entireAd.Split(newPart, StringSplitOptions.None);
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Re-parses FeedHTML, which holds the last feed handled in the loop; if
                        // parsing throws, MainFeed keeps its earlier value.
                        MainFeed = MyTools.GetFeedFromHTML(FeedHTML);
                    }
                    catch
                    {
                    }

                    MainHTML = MainHTML + GetTitleHTML();
                    MainHTML = MainHTML + GetItemsHTML();

                }
                //else Dont include title at all

               
            } //end of "if (RSSFeedsList.Count > 0)"
            else  //No valid feed
            {
                // Only reached when all four URL properties are empty; feeds that are configured
                // but fail produce no title and no message.
                MainHTML = MainHTML + GetNoRSSHTML();

            }

            MainHTML = MainHTML + this.GetBottomHTML();
            
            string concatBack="";
            string theColor ="";

            // Color.Empty reports the name "0", so an unset BackColor adds no background style.
            if(BackColor.Name != "0")
            {
            
                if(BackColor.IsKnownColor)
                {
                    theColor = BackColor.Name;
                    concatBack = "; background-color: "+theColor;
                }
                else
                {
                    // Unnamed colors report an ARGB hex name such as "ff336699"; dropping the
                    // first two characters removes alpha and gives "#336699".
                    theColor = "#"+BackColor.Name.Substring(2);
                    concatBack = "; background-color: "+theColor;
                }
                
            }

            //we enclose in a table for background color issues
            output.Write("<table style=\"width: 100%; height: 100%"+concatBack+"\"><tr><td>" + MainHTML + "</td></tr></table>");
     
        }




        /// <summary>
        /// Wraps Title in a span styled from TitleFont and TitleColor, converting the font's point
        /// size to a FontUnit.
        /// </summary>
        private string GetTitleHTML()
        {

            StringBuilder stringBuilder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(stringBuilder));
          
            Style style = new Style();
            FontUnit fUnit = new FontUnit(_titleFont.SizeInPoints);
            style.Font.Bold = _titleFont.Bold;
            style.Font.Italic = _titleFont.Italic;
            style.ForeColor = _titleColor;
            style.Font.Name = _titleFont.Name;
            style.Font.Size = fUnit;
            style.Font.Strikeout = _titleFont.Strikeout;
            style.Font.Underline = _titleFont.Underline;

            style.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            if (MainFeed != null)
                writer.Write(Title);
            else
                writer.Write("No RSS feed to display");

            writer.RenderEndTag();

            return stringBuilder.ToString();
        }


        /// <summary>
        /// Writes one entry per pooled item up to MaxItemsToDispaly, then an optional ad entry,
        /// inside a span styled from ItemFont and ItemColor.
        /// </summary>
        private string GetItemsHTML()
        {
            //List XML Tags
            if (_useBullets)
            {
                HTMLListBegin = "<ul>";
                HTMLListEnd = "</ul>";

                HTMLBulletStart = "<li>";
                HTMLBulletEnd = "</li>";
            }
            else
            {
                HTMLListBegin = "";
                HTMLListEnd = "";

                HTMLBulletStart = "";
                HTMLBulletEnd = "";
            }


            //Open in a new window
            if (_openLinksInNewWindow)
            { HTMLOpenLinkInNewWindow = " Target=\"_blank\""; }
            else
            { HTMLOpenLinkInNewWindow = ""; }




            StringBuilder stringBuilder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(stringBuilder));


            writer.Write("<br />");


            if (MainFeed != null)
            {
                Style style2 = new Style();
                FontUnit fUnit2 = new FontUnit(_itemFont.SizeInPoints);
                style2.Font.Bold = _itemFont.Bold;
                style2.Font.Italic = _itemFont.Italic;
                style2.ForeColor = _itemColor;
                style2.Font.Name = _itemFont.Name;
                style2.Font.Size = fUnit2;
                style2.Font.Strikeout = _itemFont.Strikeout;
                style2.Font.Underline = _itemFont.Underline;

                // Anchors get their own inline color so links match ItemColor instead of the
                // browser's link color.
                string color = "";
                if (style2.ForeColor.IsKnownColor)
                {
                    color = style2.ForeColor.Name;
                }
                else
                {
                    color = "#" + style2.ForeColor.Name.Substring(2);
                }

                style2.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);


                //List tag begin
                int i = 0;
                writer.Write(HTMLListBegin);

                // With 12 pooled items and the default limit of 7, entries 0 to 6 are written.
                for (; (i < AllRSSItems.Count) && (i < _maxItemsToDispaly); i++)
                {
                    writer.Write(HTMLBulletStart);
                    

                    

                    //Create Link
                    if ((AllRSSItems[i].Link != null) && (AllRSSItems[i].Link != "") && IsWebLink(AllRSSItems[i].Link))
                    {
                        // Only absolute http or https links become anchors, with the URL
                        // attribute-encoded; other items show just their HTML-encoded title.
                        writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(AllRSSItems[i].Link) + "\" "
                            + HTMLOpenLinkInNewWindow
                            + " style=\"color:" + color + "\">"
                            + HttpUtility.HtmlEncode(AllRSSItems[i].Title) + "</a>");
                    }
                    else
                    {
                        writer.Write(HttpUtility.HtmlEncode(AllRSSItems[i].Title));
                    }

               
                    //Display Date
                    if (_showPublishDate)
                    {
                        try
                        {
                            writer.Write(" (" + AllRSSItems[i].PublishDate.ToString() + ")");
                        }
                        catch
                        {
                            writer.Write(" (No date)");
                        }
                    }


                    writer.Write("<br />");
                    writer.Write(this.HTMLBulletEnd);

                }

                // Ad entry built from the first two split parts, the title and the URL, and
                // rendered in the same bullet style as the feed items.
                if (this.AdsHTML[0] != "")
                {
                    writer.Write(this.HTMLBulletStart);
                    writer.Write("<a href=\"" + AdsHTML[1] + "\" "
                           + HTMLOpenLinkInNewWindow
                           + " style=\"color:" + color + "\">"
                           + "[Ad] "+AdsHTML[0] + "</a>");
                    writer.Write(this.HTMLBulletEnd);
                }




                //End of List Tag
                writer.Write(HTMLListEnd);



                writer.RenderEndTag();
            }
            else
            {
                return "";
            }




            return stringBuilder.ToString();
        }


        /// <summary>
        /// True only for an absolute URI whose scheme is http or https; relative paths and other
        /// schemes return false.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }


        /// <summary>
        /// Footer span using the title font's face and color, never bold, sized one point below
        /// ItemFont, so a 9-point item font gives 8 points.
        /// </summary>
        private string GetBottomHTML()
        {
            StringBuilder stringBuilder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(stringBuilder));

            Style style2 = new Style();
            FontUnit fUnit2 = new FontUnit(_itemFont.SizeInPoints-1);
            style2.Font.Bold = false;
            style2.Font.Italic = _titleFont.Italic;
            style2.ForeColor = _titleColor;
            style2.Font.Name = _titleFont.Name;
            style2.Font.Size = fUnit2;
            style2.Font.Strikeout = _titleFont.Strikeout;
            style2.Font.Underline = _titleFont.Underline;

            string color = "";
            if (style2.ForeColor.IsKnownColor)
            {
                color = style2.ForeColor.Name;
            }
            else
            {
                color = "#" + style2.ForeColor.Name.Substring(2);
            }

            style2.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write("<div align=\"right\"><a href=\"http://www.galrinor.com\" "
                         +HTMLOpenLinkInNewWindow
                         +" style=\"color:" + color + "\">" 
                         +"Add <b>Free RSS Muncher</b> to your website!</a></div>");
            writer.RenderEndTag();

            // The third ad part is written as raw HTML after the footer span.
            if (this.AdsHTML[2] != null && this.AdsHTML[2] != "")
            {
               writer.Write("<br />" + AdsHTML[2] + "<br />");
            }


            return stringBuilder.ToString();
        }



        /// <summary>
        /// Same styled span as GetTitleHTML but with a fixed message in place of Title.
        /// </summary>
        private string GetNoRSSHTML()
        {

            StringBuilder stringBuilder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(stringBuilder));
          
            Style style = new Style();
            FontUnit fUnit = new FontUnit(_titleFont.SizeInPoints);
            style.Font.Bold = _titleFont.Bold;
            style.Font.Italic = _titleFont.Italic;
            style.ForeColor = _titleColor;
            style.Font.Name = _titleFont.Name;
            style.Font.Size = fUnit;
            style.Font.Strikeout = _titleFont.Strikeout;
            style.Font.Underline = _titleFont.Underline;

           
            style.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write("No RSS feed to display");
            writer.RenderEndTag();

            return stringBuilder.ToString();
        }


    }
}

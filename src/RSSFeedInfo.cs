/*
 * Pairs a feed URL with an optional name; FreeRSSMuncher builds one per non-empty URL property and
 * reads only URL.
 */
namespace Galrinor
{
    public class RSSFeedInfo
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        private string _url;

        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }

        public RSSFeedInfo()
        {

        }

        /// <summary>
        /// Sets only the URL; Name stays null.
        /// </summary>
        public RSSFeedInfo(string URL)
        {
            _url = URL;

        }

    }
}

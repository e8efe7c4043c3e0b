/*
 * Holds one parsed RSS channel: its title, description, link, and the list of items that
 * Tools.GetFeedFromHTML fills.
 */
using System.Collections.Generic;


namespace Galrinor
{
    class RSSFeed
    {
        /// <summary>
        /// Starts as an empty list, so a feed with no items yields an empty list rather than null.
        /// </summary>
        private List<RSSItem> _items = new List<RSSItem>();
        
        public List<RSSItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _link;

        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }


    }
}

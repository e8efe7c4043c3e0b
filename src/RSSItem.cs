/*
 * Holds one parsed RSS item. Tools.GetFeedFromHTML fills it, and FreeRSSMuncher renders Title,
 * Link and PublishDate.
 */
using System;


namespace Galrinor
{
    class RSSItem
    {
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


        /// <summary>
        /// Stays DateTime.MinValue when the item has no pubDate element, which sorts it as oldest.
        /// </summary>
        private DateTime _publishDate;

        public DateTime PublishDate
        {
            get { return _publishDate; }
            set { _publishDate = value; }
        }

        private string _imageURL;

        public string ImageURL
        {
            get { return _imageURL; }
            set { _imageURL = value; }
        }
      
    }
}

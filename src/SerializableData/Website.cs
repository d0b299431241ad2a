using System;

namespace SerializableData
{
    /// <summary>
    /// Root of the websites JSON.
    /// </summary>
    [Serializable]
    public class WebsiteContainer
    {
        public Website[] websites;
    }

    [Serializable]
    public class Website
    {
        public string name;
        /// <summary>
        /// Page file relative to StreamingAssets/Websites.
        /// </summary>
        public string websiteLocation;
        /// <summary>
        /// Null keeps the site in the favourites in every node.
        /// </summary>
        public string activeStoryNode;
        public bool revealed;
    }
}

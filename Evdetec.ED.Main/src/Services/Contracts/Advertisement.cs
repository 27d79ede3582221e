using System;

namespace Evdetec.ED.Main.Services.Contracts
{
    /// <summary>
    /// One advertisement: its text, the page it links to and the picture shown for it.
    /// </summary>
    public class Advertisement
    {
        public string Description { get; set; }

        public Uri HomeUri { get; set; }

        public Uri ScreenUri { get; set; }
    }
}

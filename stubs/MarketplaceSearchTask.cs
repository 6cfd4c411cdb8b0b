// Stand-in for the phone's Microsoft.Phone.Tasks (the marketplace): there is no marketplace on a
// desktop, so Show() writes the search it would open to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications
    }

    public class MarketplaceSearchTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string SearchTerms { get; set; }

        public void Show()
        {
            Console.WriteLine("Marketplace search: {0} \"{1}\"", ContentType, SearchTerms);
        }
    }
}

/*
 * Keeps its own list of the campaigns it is given and exposes that list.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaroLor
{
    internal class CampaignStorage
    {
        private List<Campaign> _campaigns;

        public CampaignStorage(IEnumerable<Campaign> campaignsInfo)
        {
            // ToList copies the sequence once, so later changes to the source don't reach this
            // list, and a null argument throws.
            _campaigns = campaignsInfo.ToList();
        }

        public List<Campaign> Campaigns
        {
            get { return _campaigns; }
        }
    }
}

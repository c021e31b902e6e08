/*
 * Decides which started processes to monitor by matching their image names against text filters.
 * Each filter is either unlimited or good for a single match.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.ProcessTree;

namespace DPA.Core.Processing
{
    public class MonitoringProcessFilter
    {
        private class FilterItem
        {
            public string Filter;
            public int Count;

            public bool IsActive => Count != 0;

            public override string ToString() => $"{Filter}({Count})";
        }


        private readonly IList<FilterItem> myFilters;


        public MonitoringProcessFilter()
        {
            myFilters = new List<FilterItem>();
        }


        public MonitoringProcessFilter(string filter, bool profileOnlyFirstProcess = false) : this()
        {
            Add(filter, profileOnlyFirstProcess);
        }


        public bool IsValidProcess(MonitoringProcessInfo info)
        {
            // The first active filter wins. Matching is a case-insensitive substring test, so the
            // filter "app" matches "MyApp.exe".
            var found = myFilters.FirstOrDefault(f => f.IsActive
                && info.ProcessStartInfo.ImageName.ToLower().Contains(f.Filter.ToLower()));
            if (found == null)
            {
                return false;
            }
            // A count of -1 marks an unlimited filter and is never decremented. A count of 1 drops
            // to 0, after which the filter is inactive and skipped.
            if (found.Count > 0)
            {
                found.Count--;
            }
            return true;
        }

        public void Add(string filter, bool profileOnlyFirstProcess = false)
        {
            // A filter whose exact text is already present is ignored, so adding it again cannot
            // change its count or revive a used-up single-match filter.
            if (myFilters.All(f => f.Filter != filter))
            {
                myFilters.Add(new FilterItem { Filter = filter, Count = profileOnlyFirstProcess ? 1 : -1 });
            }
        }

        public override string ToString()
        {
            return string.Join(", ", myFilters);
        }
    }
}

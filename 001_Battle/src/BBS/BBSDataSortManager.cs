/*
 * Sorts bulletin-board entries, which are keyed by a long id, in place by one of three rules, and
 * maps a numeric sort type to its display label. Each comparer puts the larger value first. Ties
 * fall back to the larger key, so key order is both the contribution order and the tie-breaker for
 * the other two rules.
 */
using System;
using System.Collections.Generic;

namespace BBS
{
    public static class BBSDataSortManager
    {
        /// <summary>
        /// List.Sort is called with the matching comparer. A type with no case leaves the list in
        /// its current order.
        /// </summary>
        public static void Sort(BBSSortType type, List<KeyValuePair<long, BBSBaseData>> bbsDataList)
        {
            switch (type)
            {
                case BBSSortType.Contribution:
                    bbsDataList.Sort(ContributionUpper);
                    break;
                case BBSSortType.Favorite:
                    bbsDataList.Sort(FavoriteUpper);
                    break;
                case BBSSortType.Reply:
                    bbsDataList.Sort(ReplyUpper);
                    break;
            }
        }

        /// <summary>
        /// Orders entries by key, largest first. The key difference is a long, so it is turned into
        /// a sign rather than returned as an int. For example, with keys 5 and 9, b.Key minus a.Key
        /// is 4, which gives 1, so 9 sorts before 5.
        /// </summary>
        public static int ContributionUpper(KeyValuePair<long, BBSBaseData> a, KeyValuePair<long, BBSBaseData> b)
        {
            int ComparisonResult = 0;
            if ((b.Key - a.Key) > 0)
            {
                ComparisonResult = 1;
            }
            if ((b.Key - a.Key) < 0)
            {
                ComparisonResult = -1;
            }
            return ComparisonResult;
        }

        /// <summary>
        /// Orders entries by favorite_count, highest first, and breaks ties by key as
        /// ContributionUpper does. For example, with counts 3 and 7, 7 minus 3 is 4, so the entry
        /// with 7 comes first.
        /// </summary>
        public static int FavoriteUpper(KeyValuePair<long, BBSBaseData> a, KeyValuePair<long, BBSBaseData> b)
        {
            if (b.Value.favorite_count == a.Value.favorite_count)
            {
                int ComparisonResult = 0;
                if ((b.Key - a.Key) > 0)
                {
                    ComparisonResult = 1;
                }
                if ((b.Key - a.Key) < 0)
                {
                    ComparisonResult = -1;
                }
                return ComparisonResult;
            }
            return b.Value.favorite_count - a.Value.favorite_count;
        }
        /// <summary>
        /// Applies the same rule as FavoriteUpper to the size of each entry's reply collection, so
        /// reply must be non-null on both entries.
        /// </summary>
        public static int ReplyUpper(KeyValuePair<long, BBSBaseData> a, KeyValuePair<long, BBSBaseData> b)
        {
            if (b.Value.reply.Count == a.Value.reply.Count)
            {
                int ComparisonResult = 0;
                if ((b.Key - a.Key) > 0)
                {
                    ComparisonResult = 1;
                }
                if ((b.Key - a.Key) < 0)
                {
                    ComparisonResult = -1;
                }
                return ComparisonResult;
            }
            return b.Value.reply.Count - a.Value.reply.Count;
        }

        /// <summary>
        /// Values 0, 1 and 2 each get their own label. Any other value falls back to the same label
        /// as 0.
        /// </summary>
        public static string GetSortName(int sort_type)
        {
            string result = "書き込み順";
            switch (sort_type)
            {
                case 0:
                    result = "書き込み順";
                    break;
                case 1:
                    result = "ハート順";
                    break;
                case 2:
                    result = "返信数順";
                    break;
            }
            return result;
        }
    }
}

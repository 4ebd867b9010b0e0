/*
 * Holds win and loss records for each player and turns them into one string and back, so the whole
 * list can be kept as a single text value. Serialize and Deserialize share the same layout: '.'
 * ends each entry, ';' separates its fields, and names are %-escaped, so a string from one reads
 * back through the other.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Assets.Code.Net
{
    public class GameStat
    {
        public List<PlayerStat> Stats = new List<PlayerStat>();

        public string Serialize()
        {
            var sb = new StringBuilder();
            foreach (var stat in Stats)
            {
                // Example: Id 3, Name "Bob", 2 wins, 1 loss gives "3;Bob;2;1." and entries are
                // joined with no other separator. A '%', '.' or ';' in the name is %-escaped.
                sb.AppendFormat("{0};{1};{2};{3}.", stat.Id, stat.Name.Replace("%", "%25").Replace(".", "%2E").Replace(";", "%3B"), stat.Win, stat.Lose);
            }
            return sb.ToString();
        }

        public void Deserialize(string val)
        {
            // A null or empty string returns early and leaves the current Stats untouched rather
            // than clearing them.
            if (string.IsNullOrEmpty(val)) return;

            // Splitting on '.' works because Serialize escaped every '.' in names; the '.' after
            // the last entry leaves an empty final piece, which the loop skips.
            var subVals = val.Split('.');

            Stats = new List<PlayerStat>();
            foreach (var subVal in subVals)
            {
                if (string.IsNullOrEmpty(subVal)) continue;

                var stat = new PlayerStat();
                Stats.Add(stat);
                var subSubVals = subVal.Split(';');

                // int.Parse throws on a non-numeric field, and a piece with fewer than four fields
                // throws when it is indexed.
                stat.Id = int.Parse(subSubVals[0]);
                // Uri.UnescapeDataString reverses the %25, %2E and %3B escapes that Serialize
                // applied to the name.
                stat.Name = Uri.UnescapeDataString(subSubVals[1]);
                stat.Win = int.Parse(subSubVals[2]);
                stat.Lose = int.Parse(subSubVals[3]);
            }
        }


        public class PlayerStat
        {
            public int Id;
            public string Name;
            public int Win;
            public int Lose;
        }
    }
}

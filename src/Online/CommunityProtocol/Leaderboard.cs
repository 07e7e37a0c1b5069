/*
 * Turns a leaderboard JSON object into metadata, up to three ranking tables and the player's own
 * entry, and turns it back into JSON. Leaderboard reads its id and name first and hands them to
 * each LeaderboardTable it builds. Each table hands them on to every LeaderboardTableEntry it
 * parses from the array. Each Serialize writes only the fields that are set, so a missing field
 * stays missing on the way back. Two comparers order entries by the numeric value of their Value
 * strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace Com.BRATEVEL.UnityLib.Community
{

    /// <summary>
    /// Holds one leaderboard: id, name, unit, two numeric flags kept as raw JSON numbers, up to one
    /// table per RankingEnum and the player's own entry.
    /// </summary>
    public class Leaderboard : JSONSerializable
    {
        public enum RankingEnum { Global = 0, AroundMe = 1, Friends = 2 }

        /// <summary>
        /// Left null until Deserialize or the first property read; each RankingEnum key appears at
        /// most once.
        /// </summary>
        private IDictionary<RankingEnum, LeaderboardTable> leaderboardTablesByRanking;

        /// <summary>
        /// -1 means the field never came from JSON, and Serialize then leaves it out; any other
        /// number is written back as read.
        /// </summary>
        private int aggregate = -1;
        /// <summary>
        /// Same -1 sentinel as aggregate; it only decides whether Serialize writes the ascending
        /// flag, while the flag's value comes from IsAscending.
        /// </summary>
        private int sortingOrderJSONVal = -1;


        /// <summary>
        /// A null or NULL-typed argument only logs an error, leaving every property null, both
        /// flags at -1 and the table map empty on first read.
        /// </summary>
        public Leaderboard(JSONObject jLeaderboards)
        {
            this.Deserialize(jLeaderboards);
        }

        /// <summary>
        /// Lazy initialized mapping of ranking-types to tables.
        /// Get initialized after deserialization from server or when first time accessed.
        /// </summary>
        public IDictionary<RankingEnum, LeaderboardTable> LeaderboardTablesByRanking
        {
            get
            {
                // Creating the map here means callers never get null, even when Deserialize
                // returned early.
                if (leaderboardTablesByRanking == null)
                {
                    this.leaderboardTablesByRanking = new Dictionary<RankingEnum, LeaderboardTable>();
                }
                return this.leaderboardTablesByRanking;
            }
        }

        /// <summary>
        /// The Entry from the players id.
        /// </summary>
        public LeaderboardTableEntry MyEntry { get; private set; }

        /// <summary>
        /// The id of the leaderboard.
        /// </summary>
        public string LeaderboardId { get; private set; }

        /// <summary>
        /// The name of the leaderboard.
        /// </summary>
        public string LeaderboardName { get; private set; }

        /// <summary>
        /// The unit of the leaderboard, e.g. Scoreboard, Speedboard etc.
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// On the server,
        /// aggregate = true means take all, overwritten if same user
        /// aggregate = false means take BEST result of each user, all results saved
        /// </summary>
        private int Aggregate { get { return this.aggregate; } set { this.aggregate = value; } }
        /// <summary>
        /// True only for a stored value of 0; the default -1, a missing field or any other number
        /// gives false.
        /// </summary>
        public bool IsAggregate { get { return Aggregate == 0; } }

        /// <summary>
        /// The setter maps 1 to ascending and every other number to descending. The getter rebuilds
        /// the number from that bool, so a read value of 5 sets IsAscending false and is written
        /// back as 0, not 5.
        /// </summary>
        private int SortingOrderJSONVal { get { return IsAscending ? 1 : 0; } set { this.sortingOrderJSONVal = value; this.IsAscending = (value == 1) ? true : false; } }
        public bool IsAscending { get; private set; }

        /// <summary>
        /// Reads the id, name, unit and flags first, then the tables and the player's entry. The
        /// tables and entry copy the already parsed id and name, so moving them earlier would give
        /// them nulls. Fields absent from the JSON keep their previous values, except the table
        /// map, which is rebuilt.
        /// </summary>
        public void Deserialize(JSONObject jLeaderboardTablesByRanking)
        {
            // Returning here leaves any state from an earlier Deserialize untouched.
            if (jLeaderboardTablesByRanking == null) { Debug.LogError("Cannot deserialize leaderboard tables, because the provided JSON object is null!"); return; }
            if (jLeaderboardTablesByRanking.type == JSONObject.Type.NULL) { Debug.LogError("Cannot deserialize leaderboard tables, because the type of the provided JSON object is unknown!"); return; }

            // A missing id is only logged. Parsing goes on, and every table and entry built below
            // then receives a null id.
            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_FIELD))
            {
                this.LeaderboardId = JSONObject.GetString(jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_FIELD));
            }
            else
            {
                Debug.LogError("Leaderboard is missing an identifier value.");
            }

            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM))
            {
                this.LeaderboardName = JSONObject.GetString(jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM));
            }
            else
            {
                Debug.LogWarning("Leaderboard is missing a name value.");
            }

            // Unit is optional: no log when absent, and the property stays null, which Serialize
            // then skips.
            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_UNIT_PARAM))
            {
                this.Unit = JSONObject.GetString(jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_UNIT_PARAM));
            }

            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_TYPE_PARAM))
            {
                // The number is cast to int, so a fractional value such as 1.7 is truncated to 1.
                this.Aggregate = (int)JSONObject.GetNumber(jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_TYPE_PARAM));
            }

            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_ASC_ORDER_PARAM))
            {
                this.SortingOrderJSONVal = (int)JSONObject.GetNumber(jLeaderboardTablesByRanking.GetField(BRATEVELOnlineProtocol.LEADERBOARD_ASC_ORDER_PARAM));
            }

            // A fresh map on every call lets a second Deserialize add the same keys again.
            // Dictionary.Add on the old map would throw ArgumentException for a duplicate key.
            this.leaderboardTablesByRanking = new Dictionary<RankingEnum, LeaderboardTable>();

            // Each of the three rankings is optional. A missing one is logged and simply has no
            // key in the map, so readers should check ContainsKey rather than index directly.
            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_GLOBAL_RANKING_PARAM))
            {
                JSONObject jLeaderboardTable = jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_GLOBAL_RANKING_PARAM);
                LeaderboardTable leaderboard = new LeaderboardTable(this.LeaderboardId, this.LeaderboardName, jLeaderboardTable);
                this.LeaderboardTablesByRanking.Add(RankingEnum.Global, leaderboard);
            }
            else
            {
                Debug.LogError("Leaderboard is missing the global ranking table.");
            }

            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_FRIENDS_RANKING_PARAM))
            {
                JSONObject jLeaderboardTable = jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_FRIENDS_RANKING_PARAM);
                LeaderboardTable leaderboard = new LeaderboardTable(this.LeaderboardId, this.LeaderboardName, jLeaderboardTable);
                this.LeaderboardTablesByRanking.Add(RankingEnum.Friends, leaderboard);
            }
            else
            {
                Debug.LogError("Leaderboard is missing the friend ranking table.");
            }

            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_AROUND_ME_RANKING_PARAM))
            {
                JSONObject jLeaderboardTable = jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_AROUND_ME_RANKING_PARAM);
                LeaderboardTable leaderboard = new LeaderboardTable(this.LeaderboardId, this.LeaderboardName, jLeaderboardTable);
                this.LeaderboardTablesByRanking.Add(RankingEnum.AroundMe, leaderboard);
            }
            else
            {
                Debug.LogError("Leaderboard is missing the player's nearby ranking table.");
            }

            // No log and no reset when absent, so on a repeated Deserialize a MyEntry from an
            // earlier call survives.
            if (jLeaderboardTablesByRanking.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_ME_PARAM))
            {
                JSONObject jLeaderboardTableEntry = jLeaderboardTablesByRanking.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_ME_PARAM);

                // The entry constructor parses the JSON first and then applies this id and name,
                // so these override any id or name inside the entry JSON.
                this.MyEntry = new LeaderboardTableEntry(this.LeaderboardId, this.LeaderboardName, jLeaderboardTableEntry);
            }
        }

        /// <summary>
        /// Produces the same field names Deserialize reads. Null strings and -1 flags are skipped,
        /// so a leaderboard built from partial JSON serializes back to the same set of keys.
        /// </summary>
        public JSONObject Serialize()
        {
            JSONObject jLeaderboardTablesByRanking = new JSONObject(JSONObject.Type.OBJECT);

            if (this.LeaderboardId != null) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_FIELD, this.LeaderboardId); }
            if (this.LeaderboardName != null) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM, this.LeaderboardName); }
            if (this.MyEntry != null) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_ME_PARAM, this.MyEntry.Serialize()); }
            if (this.Unit != null) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_UNIT_PARAM, this.Unit); }
            // Tests the raw field rather than the property, because -1 is the marker for never
            // set.
            if (this.aggregate != -1) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_TYPE_PARAM, this.Aggregate); }
            if (this.sortingOrderJSONVal != -1) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_ASC_ORDER_PARAM, this.SortingOrderJSONVal); }

            // Tables are written in the order Global, Friends, AroundMe, and only the ones present
            // in the map.
            if (this.LeaderboardTablesByRanking.ContainsKey(RankingEnum.Global)) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_GLOBAL_RANKING_PARAM, this.LeaderboardTablesByRanking[RankingEnum.Global].Serialize()); }
            if (this.LeaderboardTablesByRanking.ContainsKey(RankingEnum.Friends)) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_FRIENDS_RANKING_PARAM, this.LeaderboardTablesByRanking[RankingEnum.Friends].Serialize()); }
            if (this.LeaderboardTablesByRanking.ContainsKey(RankingEnum.AroundMe)) { jLeaderboardTablesByRanking.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_AROUND_ME_RANKING_PARAM, this.LeaderboardTablesByRanking[RankingEnum.AroundMe].Serialize()); }
            return jLeaderboardTablesByRanking;
        }
    }


    /// <summary>
    /// One ranking table: an ordered list of entries plus the leaderboard id and name that each
    /// entry inherits.
    /// </summary>
    public class LeaderboardTable : JSONSerializable
    {
        private IList<LeaderboardTableEntry> table;

        /// <summary>
        /// The id and name must be assigned before Deserialize, since each entry created there
        /// copies them from this object at that moment.
        /// </summary>
        public LeaderboardTable(string leaderboardId, string leaderboardName, JSONObject jTable)
        {
            this.LeaderboardId = leaderboardId;
            this.LeaderboardName = leaderboardName;
            this.Deserialize(jTable);
        }

        /// <summary>
        /// Lazy initialized list of leaderboard table entries.
        /// Initialized after deserialization from server or when first time accessed.
        /// </summary>
        public IList<LeaderboardTableEntry> Table
        {
            get
            {
                // Lazy creation keeps Table non-null even when Deserialize returned early or the
                // setter was given null.
                if (this.table == null)
                {
                    this.table = new List<LeaderboardTableEntry>();
                }
                return this.table;
            }

            set
            {
                // Replaces the whole list; assigning null makes the next read start a new empty
                // list.
                this.table = value;
            }
        }

        /// <summary>
        /// The id of the leaderboard.
        /// </summary>
        public string LeaderboardId { get; private set; }

        /// <summary>
        /// The name of the leaderboard.
        /// </summary>
        public string LeaderboardName { get; private set; }

        /// <summary>
        /// Appends to the current list instead of clearing it, so calling this twice on the same
        /// object keeps the first batch and adds the second after it.
        /// </summary>
        public void Deserialize(JSONObject jTable)
        {
            if (jTable == null) { Debug.LogError("Cannot deserialize leaderboard, because the provided JSONObject is null!"); return; }
            // A NULL-typed table is treated as an empty ranking without logging, unlike a null
            // reference.
            if (jTable.type == JSONObject.Type.NULL) { return; }

            foreach (JSONObject jLeaderboardTableEntry in jTable.list)
            {
                // NULL items in the array are dropped, so list positions can differ from array
                // positions in the JSON.
                if (jLeaderboardTableEntry.type == JSONObject.Type.NULL) { continue; }
                this.Table.Add(new LeaderboardTableEntry(this.LeaderboardId, this.LeaderboardName, jLeaderboardTableEntry));
            }

            return;
        }

        /// <summary>
        /// An empty table serializes to an empty JSON array, never to null.
        /// </summary>
        public JSONObject Serialize()
        {
            JSONObject jTable = new JSONObject(JSONObject.Type.ARRAY);

            foreach (LeaderboardTableEntry entry in this.Table)
            {
                jTable.Add(entry.Serialize());
            }

            return jTable;
        }
    }


    /// <summary>
    /// Rank and Value are kept as the strings received. Numeric ordering happens only in the
    /// comparer classes below.
    /// </summary>
    public class LeaderboardTableEntry : JSONSerializable, System.IComparable
    {
        /// <summary>
        /// Gets or sets the leaderboard identifier.
        /// </summary>
        public string LeaderboardId { get; private set; }

        /// <summary>
        /// Gets or sets the name of the leaderboard.
        /// </summary>
        public string LeaderboardName { get; private set; }

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        /// <value>
        /// The name of the item.
        /// </value>
        public string EntryName { get; private set; }


        /// <summary>
        /// Gets or sets the rank.
        /// </summary>
        /// <value>
        /// The rank.
        /// </value>
        public string Rank { get; set; }

        /// <summary>
        /// Gets or sets the value of the score.
        /// </summary>
        /// <value>
        /// The value of the score.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the name of the player.
        /// </summary>
        public string UserName { get; private set; }

        int IComparable.CompareTo(object obj)
        {
            return string.Compare(string.Empty, string.Empty);
        }


        public LeaderboardTableEntry(string leaderboardId,
                                     string leaderboardName,
                                     string itemName,
                                     string rank,
                                     string score,
                                     string userName)
        {
            this.LeaderboardId = leaderboardId;
            this.LeaderboardName = leaderboardName;
            this.EntryName = itemName;
            this.Rank = rank;
            this.Value = score;
            this.UserName = userName;
        }

        /// <summary>
        /// Leaves LeaderboardId, LeaderboardName and EntryName null, so Serialize will omit those
        /// three fields.
        /// </summary>
        public LeaderboardTableEntry(string leaderboardRank,
                                     string entryValue,
                                     string userName)
        {
            this.Rank = leaderboardRank;
            this.Value = entryValue;
            UserName = userName;
        }

        /// <summary>
        /// Deserialize runs first and the arguments are assigned after it, so the caller's id and
        /// name win. A null argument also wins and overwrites an id or name found in the JSON.
        /// </summary>
        public LeaderboardTableEntry(string leaderboardId, string leaderboardName, JSONObject jTableEntry)
        {
            this.Deserialize(jTableEntry);

            this.LeaderboardId = leaderboardId;
            this.LeaderboardName = leaderboardName;
        }

        /// <summary>
        /// Keeps whatever id and name the entry JSON itself carries; null if it has none.
        /// </summary>
        public LeaderboardTableEntry(JSONObject jTableEntry)
        {
            this.Deserialize(jTableEntry);
        }

        /// <summary>
        /// Only fields present in the JSON are assigned; the others keep their previous values.
        /// Rank and score are read with GetString, as strings.
        /// </summary>
        public void Deserialize(JSONObject jEntry)
        {
            if (jEntry == null)
            {
                Debug.LogError("Cannot deserialise leaderboard table entry, because the provided JSON object is null!");
                return;
            }

            if (jEntry.type == JSONObject.Type.NULL)
            {
                Debug.LogError("Cannot deserialize leaderboard table entry, because the provided JSON object type is null!");
                return;
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM))
            {
                this.LeaderboardId = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM));
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM))
            {
                this.LeaderboardName = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM));
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.USERNAME_PARAM))
            {
                this.UserName = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE))
            {
                this.EntryName = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE));
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_RANK))
            {
                this.Rank = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_RANK));
            }

            if (jEntry.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_SCORE_PARAM))
            {
                this.Value = JSONObject.GetString(jEntry.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_SCORE_PARAM));
            }
        }

        /// <summary>
        /// Writes the same field names Deserialize reads and skips null properties, so an entry
        /// read from JSON without a rank serializes without one.
        /// </summary>
        public JSONObject Serialize()
        {
            JSONObject jEntry = new JSONObject(JSONObject.Type.OBJECT);

            if (this.LeaderboardId != null) { jEntry.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM, this.LeaderboardId); }
            if (this.LeaderboardName != null) { jEntry.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_NAME_PARAM, this.LeaderboardName); }
            if (this.UserName != null) { jEntry.AddField(BRATEVELCommunityServerConstants.USERNAME_PARAM, this.UserName); }
            if (this.EntryName != null) { jEntry.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE, this.EntryName); }
            if (this.Rank != null) { jEntry.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_RANK, this.Rank); }
            if (this.Value != null) { jEntry.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_SCORE_PARAM, this.Value); }

            return jEntry;
        }

        /// <summary>
        /// Passes every field to the six-argument constructor. All fields are immutable strings, so
        /// later changes to Rank or Value on either object do not affect the other.
        /// </summary>
        public LeaderboardTableEntry Copy()
        {
            LeaderboardTableEntry copy = new LeaderboardTableEntry(LeaderboardId, LeaderboardName, EntryName, Rank,
                                                                   Value, UserName);
            return copy;
        }
    }

    /// <summary>
    /// Sorts the leaderboard rank in numeric ascending order (smallest value first).
    /// </summary>
    public class SortRankAscendingHelper : IComparer
    {
        public SortRankAscendingHelper() { }

        /// <summary>
        /// Orders two entries by their Value strings read as 64-bit integers. Values 900 and 1200
        /// compare as -1, so 900 comes first, where an ordinal string comparison would put "1200"
        /// first.
        /// </summary>
        int IComparer.Compare(object a, object b)
        {
            if ((a is LeaderboardTableEntry) && (b is LeaderboardTableEntry))
            {
                LeaderboardTableEntry tmpA = (LeaderboardTableEntry)a;
                LeaderboardTableEntry tmpB = (LeaderboardTableEntry)b;
                // long.Parse throws ArgumentNullException for a null Value and FormatException for
                // text such as "12.5" or "", so every Value in the list must hold integer text.
                long valA = long.Parse(tmpA.Value);
                long valB = long.Parse(tmpB.Value);
                return valA.CompareTo(valB);
            }
            // Any non-entry argument makes the pair compare as equal, so the sort still finishes
            // but with an unspecified order for that item.
            Debug.LogWarning("ERROR IN SORTING LeaderboardEntrys");
            return 0;
        }
    }

    /// <summary>
    /// Sorts the leaderboard rank in numeric descending order (highest value first).
    /// </summary>
    public class SortRankDescendingHelper : IComparer
    {
        public SortRankDescendingHelper() { }

        /// <summary>
        /// Same parsing as the ascending helper, but the operands are swapped in the final
        /// comparison. With 900 and 1200, 1200.CompareTo(900) gives 1, so 1200 comes first.
        /// </summary>
        int IComparer.Compare(object a, object b)
        {
            if ((a is LeaderboardTableEntry) && (b is LeaderboardTableEntry))
            {
                LeaderboardTableEntry tmpA = (LeaderboardTableEntry)a;
                LeaderboardTableEntry tmpB = (LeaderboardTableEntry)b;
                // The same preconditions apply: a null or non-integer Value throws before any
                // comparison is made.
                long valA = long.Parse(tmpA.Value);
                long valB = long.Parse(tmpB.Value);
                return valB.CompareTo(valA);
            }
            // Non-entry arguments compare as equal here too, with only a warning logged.
            Debug.LogWarning("ERROR IN SORTING LeaderboardEntrys");
            return 0;
        }
    }
}

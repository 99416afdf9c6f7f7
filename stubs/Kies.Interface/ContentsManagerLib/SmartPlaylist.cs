// Stand-in for the contents managers' smart-playlist model (Kies.Plugin.ContentsManagerLib / .ContentsManager.Define): conditions turned into a DataTable filter and sort.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Plugin.ContentsManager.Define;

namespace Kies.Plugin.ContentsManager.Define
{
    // Text columns first, then numbers, then dates (SmartPlaylistInfo.Kind relies on this order).
    public enum SmartPlayCondition
    {
        Title,
        Artist,
        Album,
        AlbumArtist,
        Composer,
        Genre,
        Rating,
        PlayCount,
        LastPlayDate,
        RegistDate
    }

    public enum ConditionCompare
    {
        Contains,
        Is,
        StartsWith,
        EndsWith,
        Greater,
        Less,
        Between,
        InLastDays,
        ThisWeek,
        ThisMonth
    }
}

namespace Kies.Plugin.ContentsManagerLib
{
    public class SmartPlaylistInfo
    {
        public SmartPlaylistInfo()
        {
        }

        public SmartPlaylistInfo(SmartPlayCondition condition, ConditionCompare compare, bool isNot, string value1, string value2)
        {
            Condition = condition;
            Compare = compare;
            IsNot = isNot;
            Value1 = value1;
            Value2 = value2;
        }

        public SmartPlayCondition Condition { get; set; }
        public ConditionCompare Compare { get; set; }
        public bool IsNot { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }

        // 0 text, 1 number, 2 date
        private int Kind
        {
            get { return Condition < SmartPlayCondition.Rating ? 0 : Condition < SmartPlayCondition.LastPlayDate ? 1 : 2; }
        }

        public string Column
        {
            get { return Condition == SmartPlayCondition.RegistDate ? "DateAdded" : Condition.ToString(); }
        }

        public static ConditionCompare[] GetCompares(SmartPlayCondition condition)
        {
            int kind = new SmartPlaylistInfo { Condition = condition }.Kind;
            return kind == 0 ? new[] { ConditionCompare.Contains, ConditionCompare.Is, ConditionCompare.StartsWith, ConditionCompare.EndsWith }
                : kind == 1 ? new[] { ConditionCompare.Is, ConditionCompare.Greater, ConditionCompare.Less, ConditionCompare.Between }
                : new[] { ConditionCompare.Is, ConditionCompare.Greater, ConditionCompare.Less, ConditionCompare.Between, ConditionCompare.InLastDays, ConditionCompare.ThisWeek, ConditionCompare.ThisMonth };
        }

        /// <summary>
        /// One DataTable filter term; throws FormatException when a value does not fit the column.
        /// </summary>
        public string GetFilter()
        {
            string column = "ISNULL([" + Column + "], " + (Kind == 0 ? "''" : Kind == 1 ? "0" : "#01/01/1900#") + ")";
            string term;
            switch (Compare)
            {
                case ConditionCompare.Contains:
                    term = column + " LIKE '%" + Like(Value1) + "%'";
                    break;
                case ConditionCompare.StartsWith:
                    term = column + " LIKE '" + Like(Value1) + "%'";
                    break;
                case ConditionCompare.EndsWith:
                    term = column + " LIKE '%" + Like(Value1) + "'";
                    break;
                case ConditionCompare.Greater:
                    term = column + " > " + Literal(Value1);
                    break;
                case ConditionCompare.Less:
                    term = column + " < " + Literal(Value1);
                    break;
                case ConditionCompare.Between:
                    term = column + " >= " + Literal(Value1) + " AND " + column + " <= " + Literal(Value2);
                    break;
                case ConditionCompare.InLastDays:
                    term = column + " >= " + Date(DateTime.Today.AddDays(1 - int.Parse(Value1, CultureInfo.InvariantCulture)));
                    break;
                case ConditionCompare.ThisWeek:
                    term = column + " >= " + Date(DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek));
                    break;
                case ConditionCompare.ThisMonth:
                    term = column + " >= " + Date(DateTime.Today.AddDays(1 - DateTime.Today.Day));
                    break;
                default:
                    term = Kind < 2 ? column + " = " + Literal(Value1)
                        : column + " >= " + Literal(Value1) + " AND " + column + " < " + Date(DateTime.Parse(Value1).Date.AddDays(1));
                    break;
            }
            return (IsNot ? "NOT (" : "(") + term + ")";
        }

        public string GetOrder()
        {
            return Column + (Kind == 0 ? " ASC" : " DESC");
        }

        private string Literal(string value)
        {
            if (Kind == 0)
            {
                return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
            }
            return Kind == 1 ? int.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) : Date(DateTime.Parse(value));
        }

        private static string Date(DateTime date)
        {
            return "#" + date.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
        }

        private static string Like(string value)
        {
            string escaped = string.Concat((value ?? string.Empty).Select(c => "*%[]".IndexOf(c) >= 0 ? "[" + c + "]" : c.ToString()));
            return escaped.Replace("'", "''");
        }
    }

    public class SmartPlaylistProperty
    {
        public SmartPlaylistProperty()
        {
            SmartPlaylistConditionList = new List<SmartPlaylistInfo>();
            LimitCount = 25;
        }

        public SmartPlaylistProperty(string title, EContentsType contentsType, bool isAutoPlaylist) : this()
        {
            Title = title;
            ContentsType = contentsType;
            IsAutoPlaylist = isAutoPlaylist;
        }

        public string Title { get; set; }
        public EContentsType ContentsType { get; set; }
        public bool IsAutoPlaylist { get; set; }
        public List<SmartPlaylistInfo> SmartPlaylistConditionList { get; set; }
        // true: every condition must match; false: any one is enough
        public bool IsCheckAndOrCondition { get; set; }
        public bool IsCheckLimit { get; set; }
        // the most songs the playlist keeps when IsCheckLimit is set, taken in GetSmartPlaylistOrder()
        public int LimitCount { get; set; }
        // the number of songs the limited playlist holds now
        public int LimitedItemCount { get; set; }

        public EPlaylistType PlaylistType
        {
            get { return IsAutoPlaylist ? EPlaylistType.AutoPlaylist : EPlaylistType.Smart; }
        }

        public string GetSmartPlaylistFilter()
        {
            return string.Join(IsCheckAndOrCondition ? " AND " : " OR ", SmartPlaylistConditionList.Select(c => c.GetFilter()));
        }

        public string GetSmartPlaylistOrder()
        {
            return SmartPlaylistConditionList.Count > 0 ? SmartPlaylistConditionList[0].GetOrder() : string.Empty;
        }
    }
}

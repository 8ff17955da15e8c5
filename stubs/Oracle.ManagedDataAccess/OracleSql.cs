// Stand-in for Oracle's server (Oracle.ManagedDataAccess): turns the Oracle SQL that the project sends
// into SQLite's, and gives SQLite the Oracle functions that this SQL calls. Dates are 'yyyy-mm-dd' text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    internal static class OracleSql
    {
        // A quoted literal or name, a bind variable, a word (dotted names kept whole), blanks, or one other character.
        private static readonly Regex Token = new Regex(@"'(?:[^']|'')*'|""[^""]*""|:\w+|[\w.$#]+|\s+|.", RegexOptions.Singleline);

        private static readonly string[] ClauseEnds = { "and", "or", "group", "order", "having", "union", "minus", "except", "intersect" };

        /// <summary>
        /// Only these few words, dual, to_number and bind names are rewritten. An empty literal ''
        /// stays empty text in SQLite, unlike Oracle, where it is null, so a test such as rtrim(x)
        /// is null on a blank value reads differently here.
        /// </summary>
        internal static string Translate(string sql, bool bindByName, out int placeholders)
        {
            List<string> t = Tokens(sql);
            while (OuterJoin(t))
            {
                t = Tokens(string.Concat(t));
            }
            placeholders = 0;
            for (int i = 0; i < t.Count; i++)
            {
                string word = t[i].ToLowerInvariant();
                int next = Next(t, i);
                if (word == "minus")
                {
                    t[i] = "except";
                }
                else if (word == "nvl")
                {
                    t[i] = "ifnull";
                }
                else if (word == "from" && next < t.Count && t[next].ToLowerInvariant() == "dual")
                {
                    t[i] = t[next] = "";
                }
                else if (word == "to_number" && next < t.Count && t[next] == "(")
                {
                    // A number compared with text makes Oracle read the text as a number: NUMERIC affinity does that here.
                    t[i] = "cast";
                    // Text that is not a number casts to 0 or to its leading digits here, unlike
                    // Oracle's TO_NUMBER, which raises an invalid-number error.
                    t[Close(t, next)] = " as numeric)";
                }
                else if (t[i].StartsWith(":") && t[i].Length > 1)
                {
                    t[i] = bindByName ? t[i] : ":p" + placeholders;
                    placeholders++;
                }
            }
            return string.Concat(t);
        }

        internal static void AddFunctions(SqliteConnection connection)
        {
            // The result is 'yyyy-mm-dd' text, unlike Oracle's TO_DATE, which gives a DATE value.
            connection.CreateFunction("to_date", (string text, string format) => text == null ? null
                : DateTime.ParseExact(text.Trim(), Regex.Replace(format.ToLowerInvariant(), "mm|dd", m => m.Value == "mm" ? "M" : "d"), CultureInfo.InvariantCulture).ToString("yyyy-MM-dd"));
            connection.CreateFunction("trunc", (object value) => value is string text
                ? DateTime.Parse(text, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd")
                : value is double number ? Math.Truncate(number) : value);
            // A number mask such as 'FM99999990.00' gives as many decimals as the mask has after its point.
            connection.CreateFunction("to_char", (double? number, string mask) => number == null ? null
                : number.Value.ToString("F" + (mask.Contains('.') ? mask.Length - mask.IndexOf('.') - 1 : 0), CultureInfo.InvariantCulture));
            // Oracle cuts a number column as its text, and reads the piece back as a number where it is compared with one.
            connection.CreateFunction("substr", (object value, long start, long length) =>
            {
                if (value is DBNull || value == null)
                {
                    return null;
                }
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                // A negative start that reaches past the first character is moved to the first
                // character here, while Oracle's SUBSTR gives null. For example, substr('abc', -5,
                // 2) gives 'ab' here.
                int from = start > 0 ? (int)start - 1 : start == 0 ? 0 : Math.Max(text.Length + (int)start, 0);
                if (length < 1 || from >= text.Length)
                {
                    return null;
                }
                string piece = text.Substring(from, (int)Math.Min(length, text.Length - from));
                return value is string ? piece
                    : long.TryParse(piece, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole) ? whole
                    : double.TryParse(piece, NumberStyles.Float, CultureInfo.InvariantCulture, out double part) ? part : (object)piece;
            });
        }

        private static List<string> Tokens(string sql) => Token.Matches(sql).Select(m => m.Value).ToList();

        private static int Next(List<string> t, int i)
        {
            do
            {
                i++;
            }
            while (i < t.Count && string.IsNullOrWhiteSpace(t[i]));
            return i;
        }

        private static int Close(List<string> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                depth += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0;
                if (depth == 0)
                {
                    return i;
                }
            }
            throw new SqliteException("missing right parenthesis", 1);
        }

        private static bool IsMark(List<string> t, int i) => i + 2 < t.Count && t[i] == "(" && t[i + 1] == "+" && t[i + 2] == ")";

        private static string Lower(List<string> t, int i) => i >= 0 && i < t.Count ? t[i].ToLowerInvariant() : "";

        // Oracle's outer-join mark: the conditions on t.column(+) of one query block leave its WHERE
        // clause and join that table with "left join ... on" after the rest of its FROM list.
        private static bool OuterJoin(List<string> t)
        {
            int mark = Enumerable.Range(0, t.Count).FirstOrDefault(i => IsMark(t, i), -1);
            if (mark < 0)
            {
                return false;
            }
            int[] depth = new int[t.Count];
            for (int i = 1; i < t.Count; i++)
            {
                depth[i] = depth[i - 1] + (t[i - 1] == "(" ? 1 : 0) - (t[i] == ")" ? 1 : 0);
            }
            int level = depth[mark];
            string table = t[mark - 1].Split('.')[0].ToLowerInvariant();
            int where = mark, from, end = mark;
            while (where >= 0 && depth[where] >= level && !(depth[where] == level && Lower(t, where) == "where"))
            {
                where--;
            }
            from = where;
            while (from >= 0 && !(depth[from] == level && Lower(t, from) == "from"))
            {
                from--;
            }
            while (end < t.Count && depth[end] >= level)
            {
                end++;
            }
            List<string> conditions = new List<string>();
            for (int start = where + 1, stop; start < end; start = stop + 1)
            {
                stop = start;
                while (stop < end && !(depth[stop] == level && ClauseEnds.Contains(Lower(t, stop))))
                {
                    stop++;
                }
                List<int> marks = Enumerable.Range(start, stop - start).Where(i => IsMark(t, i)).ToList();
                if (marks.Count > 0 && t[marks[0] - 1].Split('.')[0].ToLowerInvariant() == table)
                {
                    marks.ForEach(i => t[i] = t[i + 1] = t[i + 2] = "");
                    conditions.Add(string.Concat(t.GetRange(start, stop - start)));
                    t[start] = " 1 = 1 ";
                    for (int i = start + 1; i < stop; i++)
                    {
                        t[i] = "";
                    }
                }
                if (stop < end && Lower(t, stop) != "and")
                {
                    break;
                }
            }
            // The FROM list item whose alias, or else table name, is the marked table.
            for (int start = from + 1, stop; start < where; start = stop + 1)
            {
                stop = start;
                while (stop < where && !(depth[stop] == level && t[stop] == ","))
                {
                    stop++;
                }
                List<string> words = t.GetRange(start, stop - start).Where(w => !string.IsNullOrWhiteSpace(w)).ToList();
                if (words.Count > 0 && words[words.Count - 1].ToLowerInvariant() == table)
                {
                    t[where] = " left join " + string.Concat(words.Select(w => w + " ")) + "on " + string.Join(" and ", conditions) + " " + t[where];
                    for (int i = start; i <= Math.Min(stop, where - 1); i++)
                    {
                        t[i] = "";
                    }
                    if (stop >= where && start - 1 > from)
                    {
                        // The last item: drop the comma before it instead.
                        t[start - 1] = "";
                    }
                    return true;
                }
            }
            throw new SqliteException("outer-join mark on a table that is not in the FROM list: " + table, 1);
        }
    }
}

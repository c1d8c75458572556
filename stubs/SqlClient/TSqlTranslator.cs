// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: turns the T-SQL text the program sends (CommandType.Text) into MariaDB SQL. A small tokenizer
// and statement splitter, covering only the constructs the program's own SQL uses:
//   [x] -> `x`; dbo. dropped from 2/3-part names; 4-part linked-server names lose the server part;
//   TOP n / TOP(@v) (SELECT, UPDATE, DELETE) -> LIMIT at the statement end; OFFSET x ROWS FETCH NEXT y ROWS ONLY
//   -> LIMIT y OFFSET x (arithmetic on parameters is evaluated here, MariaDB's LIMIT takes no expressions);
//   (nolock) / WITH(NOLOCK) dropped; GETUTCDATE() -> UTC_TIMESTAMP(); GETDATE() -> NOW(); ISNULL -> IFNULL;
//   LEN -> CHAR_LENGTH; DATEADD/DATEDIFF -> TIMESTAMPADD/TIMESTAMPDIFF (an int used as a date counts days from
//   1900-01-01, as in SQL Server); CAST(x AS INT|VARCHAR(n)|BIT|FLOAT...) -> SIGNED/CHAR(n)/...;
//   @@IDENTITY -> LAST_INSERT_ID(); @@ROWCOUNT -> ROW_COUNT(); N'..' -> '..'; '+' chains with a string operand
//   -> CONCAT(..); DECLARE @v type [= x] -> SET @v = NULL|x (session user variables); SELECT @a=x, @b=y FROM ..
//   -> DO (SELECT COUNT(*) FROM (SELECT @a := x, @b := y FROM .. LIMIT max) AS __acc) (row by row, so
//   SELECT @v = @v + x accumulates and the last row wins; no affected rows, as in SQL Server);
//   EXEC proc a, b / EXEC proc @p=a -> CALL proc(..); DELETE t WHERE ->
//   DELETE FROM t WHERE; DELETE t FROM t alias JOIN .. -> DELETE alias FROM ..; SELECT x, * FROM t -> t.*;
//   statements without ';' are split at their keywords; IF (..) BEGIN .. END [ELSE ..] / IF [NOT] EXISTS ->
//   the whole batch runs as BEGIN NOT ATOMIC .. IF .. THEN .. END IF; .. END; -- and /* */ comments and GO dropped.
// OPENDATASOURCE(..)...[t] is read by OpenDataSource.cs before this. Not translated: sys.* catalogs and system procedures, linked servers (the server part of a
// 4-part name is dropped, so the local database is used), WHILE, TOP inside subqueries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Data.SqlClient
{
    internal sealed class TSqlTranslator
    {
        enum K { Name, Var, Global, Str, Num, Op, Comma, Semi, Group }

        sealed class Tok
        {
            public K Kind;
            public string S;                 // text (Var/Global with '@'), operator, number, string body
            public List<string> Parts;       // Name: parts ("" for a..b, "*" for x.*)
            public List<bool> Quoted;        // Name: part was [bracketed] or `quoted`
            public List<Tok> Kids;           // Group: contents
            public bool Is(string w) { return Kind == K.Name && Parts.Count == 1 && !Quoted[0] && string.Equals(Parts[0], w, StringComparison.OrdinalIgnoreCase); }
            public static Tok Word(string w) { return new Tok { Kind = K.Name, Parts = new List<string> { w }, Quoted = new List<bool> { false } }; }
            public static Tok Of(K k, string s) { return new Tok { Kind = k, S = s }; }
            public static Tok Grp(List<Tok> kids) { return new Tok { Kind = K.Group, Kids = kids }; }
        }

        abstract class Stmt { }
        sealed class Simple : Stmt { public List<Tok> T; }
        sealed class IfStmt : Stmt { public List<Tok> Cond; public List<Stmt> Then, Else; }

        /// <summary>Declared parameter names of a procedure (in order), or null when unknown.</summary>
        readonly Func<string, List<string>> procParams;
        /// <summary>Value of a bound parameter (for OFFSET/TOP arithmetic); null when unknown.</summary>
        readonly Func<string, object> paramValue;
        /// <summary>Variables the batch assigns (DECLARE, SET, SELECT @v=): they must be user variables.</summary>
        public readonly HashSet<string> Assigned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        static readonly HashSet<string> StmtStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "BEGIN", "EXEC", "EXECUTE", "RETURN", "GO" };
        static readonly HashSet<string> ClauseEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "INTO", "OFFSET" };
        static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "WHERE", "LEFT", "RIGHT", "INNER", "OUTER", "JOIN", "ON", "CROSS", "FULL", "WITH", "GROUP", "ORDER", "SET", "AS" };

        public TSqlTranslator(Func<string, List<string>> procParams, Func<string, object> paramValue)
        {
            this.procParams = procParams;
            this.paramValue = paramValue;
        }

        public string Translate(string tsql)
        {
            List<Tok> toks = Nest(Tokenize(tsql), 0, out _);
            int i = 0;
            List<Stmt> stmts = ParseList(toks, ref i, false);
            bool control = false;
            foreach (Stmt s in stmts) if (s is IfStmt) control = true;
            StringBuilder sb = new StringBuilder();
            if (control) sb.Append("BEGIN NOT ATOMIC\n");
            EmitList(stmts, sb);
            if (control) sb.Append("END");
            return sb.ToString();
        }

        // ------------------------------------------------------------------ tokenizer
        static List<Tok> Tokenize(string s)
        {
            List<Tok> r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    StringBuilder b = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { b.Append('\''); i += 2; continue; } i++; break; }
                        b.Append(s[i++]);
                    }
                    r.Add(Tok.Of(K.Str, b.ToString()));
                    continue;
                }
                if (c == '@')
                {
                    int st = i; i++;
                    if (i < n && s[i] == '@') i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    string v = s.Substring(st, i - st);
                    r.Add(Tok.Of(v.StartsWith("@@") ? K.Global : K.Var, v));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    r.Add(Tok.Of(K.Num, s.Substring(st, i - st)));
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '[' || c == '`' || c == '"' || c == '#')
                {
                    Tok t = new Tok { Kind = K.Name, Parts = new List<string>(), Quoted = new List<bool>() };
                    while (true)
                    {
                        bool q;
                        t.Parts.Add(ReadPart(s, ref i, out q));
                        t.Quoted.Add(q);
                        if (i < n && s[i] == '.')
                        {
                            i++;
                            while (i < n && s[i] == '.') { t.Parts.Add(""); t.Quoted.Add(false); i++; }
                            if (i < n && s[i] == '*') { t.Parts.Add("*"); t.Quoted.Add(false); i++; break; }
                            continue;
                        }
                        break;
                    }
                    r.Add(t);
                    continue;
                }
                if (c == ',') { r.Add(Tok.Of(K.Comma, ",")); i++; continue; }
                if (c == ';') { r.Add(Tok.Of(K.Semi, ";")); i++; continue; }
                if (i + 1 < n && "<>!".IndexOf(c) >= 0 && "=>".IndexOf(s[i + 1]) >= 0) { r.Add(Tok.Of(K.Op, s.Substring(i, 2))); i += 2; continue; }
                r.Add(Tok.Of(K.Op, c.ToString()));
                i++;
            }
            return r;
        }

        static string ReadPart(string s, ref int i, out bool quoted)
        {
            char c = s[i];
            quoted = c == '[' || c == '`' || c == '"';
            if (quoted)
            {
                char close = c == '[' ? ']' : c;
                int e = s.IndexOf(close, i + 1);
                if (e < 0) e = s.Length;
                string p = s.Substring(i + 1, e - i - 1);
                i = Math.Min(e + 1, s.Length);
                return p;
            }
            int st = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
            return s.Substring(st, i - st);
        }

        static List<Tok> Nest(List<Tok> flat, int start, out int end)
        {
            List<Tok> r = new List<Tok>();
            int i = start;
            for (; i < flat.Count; i++)
            {
                Tok t = flat[i];
                if (t.Kind == K.Op && t.S == "(") { int e; r.Add(Tok.Grp(Nest(flat, i + 1, out e))); i = e; continue; }
                if (t.Kind == K.Op && t.S == ")") { end = i; return r; }
                r.Add(t);
            }
            end = i;
            return r;
        }

        // ------------------------------------------------------------------ statements
        List<Stmt> ParseList(List<Tok> t, ref int i, bool untilEnd)
        {
            List<Stmt> r = new List<Stmt>();
            while (true)
            {
                while (i < t.Count && t[i].Kind == K.Semi) i++;
                if (i >= t.Count) return r;
                if (untilEnd && t[i].Is("END")) { i++; return r; }
                if (t[i].Is("ELSE") || t[i].Is("END")) { i++; continue; } // stray: skip
                Stmt s = ParseOne(t, ref i);
                if (s != null) r.Add(s);
            }
        }

        Stmt ParseOne(List<Tok> t, ref int i)
        {
            if (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
            {
                i++;
                List<Stmt> body = ParseList(t, ref i, true);
                return new IfStmt { Cond = null, Then = body }; // a plain block: emitted inline
            }
            if (t[i].Is("IF"))
            {
                i++;
                List<Tok> cond = new List<Tok>();
                while (i < t.Count && !(t[i].Kind == K.Name && t[i].Parts.Count == 1 && !t[i].Quoted[0] && StmtStart.Contains(t[i].Parts[0])))
                    cond.Add(t[i++]);
                IfStmt s = new IfStmt { Cond = cond, Then = One(t, ref i) };
                int j = i;
                while (j < t.Count && t[j].Kind == K.Semi) j++;
                if (j < t.Count && t[j].Is("ELSE")) { i = j + 1; s.Else = One(t, ref i); }
                return s;
            }
            List<Tok> st = new List<Tok> { t[i++] };
            string head = st[0].Kind == K.Name ? st[0].Parts[0].ToUpperInvariant() : "";
            int caseDepth = 0;
            bool sawSet = false, sawValues = false;
            for (; i < t.Count; i++)
            {
                Tok x = t[i];
                if (x.Kind == K.Semi) break;
                if (x.Is("CASE")) caseDepth++;
                else if (x.Is("END")) { if (caseDepth == 0) break; caseDepth--; }
                else if (x.Is("ELSE") && caseDepth == 0) break;
                else if (x.Is("VALUES")) sawValues = true;
                else if (x.Is("SET"))
                {
                    if (head != "UPDATE" || sawSet) break;
                    sawSet = true;
                }
                else if (x.Is("SELECT"))
                {
                    Tok prev = st[st.Count - 1];
                    bool partOf = prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")
                        || (head == "INSERT" && !sawValues);
                    if (!partOf) break;
                    sawValues = true;
                }
                else if (x.Kind == K.Name && x.Parts.Count == 1 && !x.Quoted[0] && StmtStart.Contains(x.Parts[0])) break;
                st.Add(x);
            }
            // A GO line is dropped here, whereas SQL Server itself rejects GO as a syntax error
            // because only client tools treat it as a batch separator.
            if (head == "GO") return null;
            return new Simple { T = st };
        }

        List<Stmt> One(List<Tok> t, ref int i)
        {
            while (i < t.Count && t[i].Kind == K.Semi) i++;
            List<Stmt> r = new List<Stmt>();
            if (i >= t.Count) return r;
            Stmt s = ParseOne(t, ref i);
            if (s != null) r.Add(s);
            return r;
        }

        void EmitList(List<Stmt> list, StringBuilder sb)
        {
            foreach (Stmt s in list)
            {
                IfStmt f = s as IfStmt;
                if (f != null && f.Cond == null) { EmitList(f.Then, sb); continue; }
                if (f != null)
                {
                    sb.Append("IF ").Append(Emit(Rewrite(f.Cond))).Append(" THEN\n");
                    EmitBody(f.Then, sb);
                    if (f.Else != null) { sb.Append("ELSE\n"); EmitBody(f.Else, sb); }
                    sb.Append("END IF;\n");
                    continue;
                }
                string text = Statement(((Simple)s).T);
                if (text.Length > 0) sb.Append(text).Append(";\n");
            }
        }

        void EmitBody(List<Stmt> body, StringBuilder sb)
        {
            int before = sb.Length;
            EmitList(body, sb);
            if (sb.Length == before) sb.Append("DO 0;\n");
        }

        // ------------------------------------------------------------------ one statement
        string Statement(List<Tok> t)
        {
            Tok h = t[0];
            if (h.Is("DECLARE")) return Declare(t);
            if (h.Is("SET"))
            {
                if (t.Count > 1 && t[1].Kind == K.Var) Assigned.Add(t[1].S);
                else return ""; // SET NOCOUNT ON and other session options
                return Emit(Rewrite(t));
            }
            if (h.Is("EXEC") || h.Is("EXECUTE")) return Exec(t);
            // SQL Server's RETURN ends the batch; here it is dropped, so the statements after it
            // still run.
            if (h.Is("RETURN")) return "";
            // With the transaction statements gone, a ROLLBACK undoes nothing, since each earlier
            // statement has already been committed on its own.
            if (h.Is("BEGIN") || h.Is("COMMIT") || h.Is("ROLLBACK")) return ""; // BEGIN TRAN etc.: calls run in autocommit

            t = Rewrite(t);
            string limit = TakeTop(t);
            string page = TakePaging(t);
            if (h.Is("SELECT")) { StarFix(t); SelectAssign(t); }
            if (h.Is("DELETE")) DeleteFix(t);
            string sql = Emit(t);
            if (page != null) sql += " " + page;
            else if (limit != null) sql += " LIMIT " + limit;
            return sql;
        }

        string Declare(List<Tok> t)
        {
            List<string> sets = new List<string>();
            foreach (List<Tok> part in SplitCommas(t, 1))
            {
                if (part.Count == 0 || part[0].Kind != K.Var) continue;
                Assigned.Add(part[0].S);
                int eq = part.FindIndex(x => x.Kind == K.Op && x.S == "=");
                string val = eq < 0 ? "NULL" : Emit(Rewrite(part.GetRange(eq + 1, part.Count - eq - 1)));
                sets.Add(part[0].S + " = " + val);
            }
            return sets.Count == 0 ? "" : "SET " + string.Join(", ", sets);
        }

        string Exec(List<Tok> t)
        {
            if (t.Count < 2 || t[1].Kind != K.Name) return Emit(Rewrite(t));
            string name = ObjectName(t[1]);
            List<List<Tok>> args = SplitCommas(t, 2);
            if (args.Count == 1 && args[0].Count == 0) args.Clear();
            List<string> declared = procParams == null ? null : procParams(name);
            List<string> outArgs = new List<string>();
            bool named = args.Count > 0 && args[0].Count > 2 && args[0][0].Kind == K.Var && args[0][1].Kind == K.Op && args[0][1].S == "=";
            if (named && declared != null)
            {
                // Declared parameters that the call does not name are passed as NULL, where SQL
                // Server would use the procedure's declared default or fail when there is none.
                foreach (string d in declared) outArgs.Add("NULL");
                foreach (List<Tok> a in args)
                {
                    int ix = IndexOfParam(declared, a[0].S);
                    if (ix >= 0) outArgs[ix] = Emit(Rewrite(StripOutput(a.GetRange(2, a.Count - 2))));
                }
            }
            else
            {
                foreach (List<Tok> a in args) outArgs.Add(Emit(Rewrite(StripOutput(named ? a.GetRange(2, a.Count - 2) : a))));
                if (declared != null) while (outArgs.Count < declared.Count) outArgs.Add("NULL");
            }
            return "CALL " + name + "(" + string.Join(", ", outArgs) + ")";
        }

        static List<Tok> StripOutput(List<Tok> a)
        {
            if (a.Count > 1 && (a[a.Count - 1].Is("OUTPUT") || a[a.Count - 1].Is("OUT"))) return a.GetRange(0, a.Count - 1);
            return a;
        }

        /// <summary>Index of the declared parameter p_Name (or Name) for the caller's @Name.</summary>
        internal static int IndexOfParam(List<string> declared, string callerName)
        {
            string n = callerName.Trim().TrimStart('@');
            for (int i = 0; i < declared.Count; i++) if (string.Equals(declared[i], "p_" + n, StringComparison.OrdinalIgnoreCase)) return i;
            for (int i = 0; i < declared.Count; i++) if (string.Equals(declared[i], n, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        /// <summary>TOP n / TOP(x) right after SELECT [DISTINCT] or UPDATE/DELETE: removed, returned as LIMIT text.</summary>
        string TakeTop(List<Tok> t)
        {
            int i = 1;
            if (i < t.Count && t[i].Is("DISTINCT")) i++;
            if (i + 1 < t.Count && t[i].Is("TOP"))
            {
                string v = LimitValue(new List<Tok> { t[i + 1] });
                t.RemoveRange(i, 2);
                return v;
            }
            return null;
        }

        /// <summary>OFFSET x ROWS FETCH NEXT|FIRST y ROWS ONLY at the statement's end: removed, returned as LIMIT text.</summary>
        string TakePaging(List<Tok> t)
        {
            int o = t.FindIndex(x => x.Is("OFFSET"));
            if (o < 0) return null;
            int rows = t.FindIndex(o, x => x.Is("ROWS") || x.Is("ROW"));
            if (rows < 0) return null;
            string off = LimitValue(t.GetRange(o + 1, rows - o - 1));
            string lim = "18446744073709551615";
            int f = t.FindIndex(rows, x => x.Is("FETCH"));
            if (f >= 0)
            {
                int rows2 = t.FindIndex(f, x => x.Is("ROWS") || x.Is("ROW"));
                if (rows2 > f + 2) lim = LimitValue(t.GetRange(f + 2, rows2 - f - 2));
            }
            t.RemoveRange(o, t.Count - o);
            return "LIMIT " + lim + " OFFSET " + off;
        }

        /// <summary>A number, a bound parameter, or arithmetic on them evaluated here; else the text as is.</summary>
        string LimitValue(List<Tok> e)
        {
            int i = 0;
            decimal? v = Eval(e, ref i);
            if (v.HasValue && i == e.Count) return ((long)v.Value).ToString(CultureInfo.InvariantCulture);
            return e.Count == 1 && e[0].Kind == K.Group ? Emit(e[0].Kids) : Emit(e);
        }

        decimal? Eval(List<Tok> e, ref int i)
        {
            decimal? a = Term(e, ref i);
            while (a.HasValue && i < e.Count && e[i].Kind == K.Op && (e[i].S == "+" || e[i].S == "-"))
            {
                string op = e[i++].S;
                decimal? b = Term(e, ref i);
                if (!b.HasValue) return null;
                a = op == "+" ? a + b : a - b;
            }
            return a;
        }

        decimal? Term(List<Tok> e, ref int i)
        {
            decimal? a = Factor(e, ref i);
            while (a.HasValue && i < e.Count && e[i].Kind == K.Op && (e[i].S == "*" || e[i].S == "/"))
            {
                string op = e[i++].S;
                decimal? b = Factor(e, ref i);
                if (!b.HasValue || (op == "/" && b == 0)) return null;
                a = op == "*" ? a * b : Math.Truncate(a.Value / b.Value);
            }
            return a;
        }

        decimal? Factor(List<Tok> e, ref int i)
        {
            if (i >= e.Count) return null;
            Tok t = e[i++];
            if (t.Kind == K.Num) return decimal.Parse(t.S, CultureInfo.InvariantCulture);
            if (t.Kind == K.Group) { int j = 0; decimal? v = Eval(t.Kids, ref j); return j == t.Kids.Count ? v : null; }
            if (t.Kind == K.Var && paramValue != null)
            {
                object o = paramValue(t.S);
                if (o == null || o is DBNull) return null;
                try { return Convert.ToDecimal(o, CultureInfo.InvariantCulture); } catch { return null; }
            }
            if (t.Kind == K.Op && t.S == "-") { decimal? v = Factor(e, ref i); return -v; }
            return null;
        }

        /// <summary>SELECT @a = x, @b = y FROM .. -> DO (SELECT COUNT(*) FROM (SELECT @a := x, @b := y FROM .. LIMIT max) AS __acc)</summary>
        void SelectAssign(List<Tok> t)
        {
            int start = 1, end = ListEnd(t, 1);
            List<List<Tok>> items = SplitCommas(t.GetRange(start, end - start), 0);
            if (items.Count == 0 || items[0].Count < 3 || items[0][0].Kind != K.Var || items[0][1].Kind != K.Op || items[0][1].S != "=") return;
            foreach (List<Tok> it in items)
            {
                if (it.Count < 3 || it[0].Kind != K.Var) return;
            }
            // Row by row with := inside a derived table (so SELECT @v = @v + x .. ORDER BY .. accumulates, the
            // last row wins and no row leaves @v as it was, as in SQL Server), run by DO: no result set reaches
            // the caller and, as in SQL Server, the assignment adds no affected rows to ExecuteNonQuery's count.
            List<Tok> inner = new List<Tok> { t[0] };
            foreach (List<Tok> it in items)
            {
                Assigned.Add(it[0].S);
                if (inner.Count > 1) inner.Add(Tok.Of(K.Comma, ","));
                inner.Add(it[0]); inner.Add(Tok.Of(K.Op, ":=")); inner.AddRange(it.GetRange(2, it.Count - 2));
            }
            inner.AddRange(t.GetRange(end, t.Count - end));
            inner.Add(Tok.Word("LIMIT")); inner.Add(Tok.Of(K.Num, "18446744073709551615"));
            t.Clear();
            t.AddRange(new[] { Tok.Word("DO"), Tok.Grp(new List<Tok> { Tok.Word("SELECT"), Tok.Word("COUNT"), Tok.Grp(new List<Tok> { Tok.Of(K.Op, "*") }),
                Tok.Word("FROM"), Tok.Grp(inner), Tok.Word("AS"), Tok.Word("__acc") }) });
        }

        static int ListEnd(List<Tok> t, int from)
        {
            for (int i = from; i < t.Count; i++)
                if (t[i].Kind == K.Name && t[i].Parts.Count == 1 && !t[i].Quoted[0] && ClauseEnd.Contains(t[i].Parts[0])) return i;
            return t.Count;
        }

        /// <summary>SELECT x, * FROM t -> SELECT x, t.* FROM t (MariaDB wants a bare * first).</summary>
        static void StarFix(List<Tok> t)
        {
            int end = ListEnd(t, 1);
            for (int i = 2; i < end; i++)
            {
                if (!(t[i].Kind == K.Op && t[i].S == "*" && t[i - 1].Kind == K.Comma)) continue;
                if (end >= t.Count || !t[end].Is("FROM") || end + 1 >= t.Count || t[end + 1].Kind != K.Name) return;
                Tok table = t[end + 1];
                string alias = table.Parts[table.Parts.Count - 1];
                bool q = table.Quoted[table.Quoted.Count - 1];
                int a = end + 2;
                if (a < t.Count && t[a].Is("AS")) a++;
                if (a < t.Count && t[a].Kind == K.Name && t[a].Parts.Count == 1 && !(t[a].Parts.Count == 1 && !t[a].Quoted[0] && NotAlias.Contains(t[a].Parts[0])))
                { alias = t[a].Parts[0]; q = t[a].Quoted[0]; }
                t[i] = new Tok { Kind = K.Name, Parts = new List<string> { alias, "*" }, Quoted = new List<bool> { q, false } };
            }
        }

        /// <summary>DELETE t WHERE -> DELETE FROM t WHERE; DELETE t FROM t a JOIN .. -> DELETE a FROM t a JOIN ..</summary>
        static void DeleteFix(List<Tok> t)
        {
            if (t.Count < 2 || t[1].Kind != K.Name || t[1].Is("FROM")) return;
            if (t.Count > 2 && t[2].Is("FROM"))
            {
                string target = t[1].Parts[t[1].Parts.Count - 1];
                for (int i = 3; i + 1 < t.Count; i++)
                {
                    if (t[i].Kind != K.Name || !string.Equals(t[i].Parts[t[i].Parts.Count - 1], target, StringComparison.OrdinalIgnoreCase)) continue;
                    int a = i + 1;
                    if (t[a].Is("AS")) a++;
                    if (a < t.Count && t[a].Kind == K.Name && t[a].Parts.Count == 1 && !NotAlias.Contains(t[a].Parts[0]))
                    { t[1] = t[a]; return; }
                }
                return;
            }
            t.Insert(1, Tok.Word("FROM"));
        }

        // ------------------------------------------------------------------ expressions
        List<Tok> Rewrite(List<Tok> t)
        {
            List<Tok> r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                Tok next = i + 1 < t.Count ? t[i + 1] : null;
                // With NOLOCK and the other hints dropped, the read uses MariaDB's session
                // isolation level instead of the read-uncommitted behaviour NOLOCK gives in SQL
                // Server.
                if (x.Kind == K.Group && IsHint(x)) continue;                                   // table (nolock)
                if (x.Is("WITH") && next != null && next.Kind == K.Group && IsHint(next)) { i++; continue; }
                if (x.Kind == K.Global)
                {
                    string g = x.S.ToUpperInvariant();
                    // After a multi-row INSERT, LAST_INSERT_ID() gives the first generated id,
                    // while SQL Server's @@IDENTITY gives the last.
                    if (g == "@@IDENTITY") { r.Add(Tok.Word("LAST_INSERT_ID")); r.Add(Tok.Grp(new List<Tok>())); continue; }
                    // MariaDB's ROW_COUNT() is -1 after a SELECT, whereas @@ROWCOUNT counts the
                    // rows the SELECT returned.
                    if (g == "@@ROWCOUNT") { r.Add(Tok.Word("ROW_COUNT")); r.Add(Tok.Grp(new List<Tok>())); continue; }
                    r.Add(x); continue;
                }
                if (x.Kind == K.Name && next != null && next.Kind == K.Group && IsHint(next)) { r.Add(x); i++; continue; }
                if (x.Kind == K.Name && next != null && next.Kind == K.Group && x.Parts.Count == 1 && !x.Quoted[0])
                {
                    i++;
                    r.AddRange(Function(x.Parts[0].ToUpperInvariant(), x, next));
                    continue;
                }
                if (x.Kind == K.Group) { r.Add(Tok.Grp(Rewrite(x.Kids))); continue; }
                r.Add(x);
            }
            return Concat(r);
        }

        static bool IsHint(Tok g)
        {
            if (g.Kids.Count == 0) return false;
            foreach (Tok k in g.Kids)
                if (!(k.Kind == K.Comma || k.Is("NOLOCK") || k.Is("READUNCOMMITTED") || k.Is("ROWLOCK") || k.Is("UPDLOCK") || k.Is("READPAST"))) return false;
            return true;
        }

        IEnumerable<Tok> Function(string f, Tok name, Tok args)
        {
            List<List<Tok>> a = SplitCommas(args.Kids, 0);
            switch (f)
            {
                case "GETUTCDATE": return Call("UTC_TIMESTAMP");
                case "GETDATE": return Call("NOW");
                case "ISNULL": return Call("IFNULL", Rewrite(args.Kids));
                // SQL Server's LEN ignores trailing spaces and CHAR_LENGTH counts them: 'ab  '
                // gives 2 there and 4 here.
                case "LEN": return Call("CHAR_LENGTH", Rewrite(args.Kids));
                case "DATEADD":
                    if (a.Count == 3)
                        return Call("TIMESTAMPADD", Join(new List<Tok> { Tok.Word(Unit(a[0])) }, Rewrite(a[1]), AsDate(a[2])));
                    break;
                // DATEDIFF counts the unit boundaries crossed, while TIMESTAMPDIFF counts whole
                // units elapsed: from 23:59 on one day to 00:01 on the next, DATEDIFF(day, ..) is
                // 1 and TIMESTAMPDIFF(DAY, ..) is 0.
                case "DATEDIFF":
                    if (a.Count == 3)
                        return Call("TIMESTAMPDIFF", Join(new List<Tok> { Tok.Word(Unit(a[0])) }, AsDate(a[1]), AsDate(a[2])));
                    break;
                case "CAST":
                    {
                        List<Tok> k = args.Kids;
                        int asIx = k.FindLastIndex(x => x.Is("AS"));
                        if (asIx > 0 && asIx + 1 < k.Count)
                        {
                            List<Tok> inner = Rewrite(k.GetRange(0, asIx));
                            inner.Add(Tok.Word("AS"));
                            inner.AddRange(CastType(k.GetRange(asIx + 1, k.Count - asIx - 1)));
                            return Call("CAST", inner);
                        }
                        break;
                    }
            }
            return new[] { name, Tok.Grp(Rewrite(args.Kids)) };
        }

        static IEnumerable<Tok> Call(string f, List<Tok> kids = null)
        {
            return new[] { Tok.Word(f), Tok.Grp(kids ?? new List<Tok>()) };
        }

        static List<Tok> Join(params List<Tok>[] parts)
        {
            List<Tok> r = new List<Tok>();
            foreach (List<Tok> p in parts) { if (r.Count > 0) r.Add(Tok.Of(K.Comma, ",")); r.AddRange(p); }
            return r;
        }

        static string Unit(List<Tok> u)
        {
            string s = u.Count == 1 && u[0].Kind == K.Name ? u[0].Parts[0].ToLowerInvariant() : (u.Count == 1 && u[0].Kind == K.Str ? u[0].S.ToLowerInvariant() : "day");
            switch (s)
            {
                case "year": case "yy": case "yyyy": return "YEAR";
                case "quarter": case "qq": case "q": return "QUARTER";
                case "month": case "mm": case "m": return "MONTH";
                case "week": case "wk": case "ww": return "WEEK";
                case "hour": case "hh": return "HOUR";
                case "minute": case "mi": case "n": return "MINUTE";
                case "second": case "ss": case "s": return "SECOND";
                // Units with no case, such as ms, dayofyear or weekday, become DAY here, so
                // DATEADD(ms, 500, x) adds 500 days where SQL Server adds half a second.
                default: return "DAY";
            }
        }

        /// <summary>A date argument; an int (literal or DATEDIFF result) is days since 1900-01-01 as in SQL Server.</summary>
        List<Tok> AsDate(List<Tok> d)
        {
            bool numeric = (d.Count == 1 && d[0].Kind == K.Num) || (d.Count == 2 && d[0].Is("DATEDIFF") && d[1].Kind == K.Group);
            List<Tok> x = Rewrite(d);
            if (!numeric) return x;
            return new List<Tok>(Call("TIMESTAMPADD", Join(new List<Tok> { Tok.Word("DAY") }, x, new List<Tok> { Tok.Of(K.Str, "1900-01-01") })));
        }

        static List<Tok> CastType(List<Tok> ty)
        {
            string n = ty.Count > 0 && ty[0].Kind == K.Name ? ty[0].Parts[0].ToUpperInvariant() : "";
            Tok size = ty.Count > 1 && ty[1].Kind == K.Group ? ty[1] : null;
            switch (n)
            {
                // SIGNED has no narrow range, so CAST(300 AS TINYINT) gives 300 here, where SQL
                // Server raises an arithmetic overflow error.
                case "INT": case "INTEGER": case "BIGINT": case "SMALLINT": case "TINYINT": return new List<Tok> { Tok.Word("SIGNED") };
                // SQL Server turns any nonzero value into 1 for BIT; UNSIGNED keeps the number, so
                // CAST(5 AS BIT) gives 5 here.
                case "BIT": return new List<Tok> { Tok.Word("UNSIGNED") };
                case "VARCHAR": case "NVARCHAR": case "CHAR": case "NCHAR": case "TEXT": case "NTEXT":
                    {
                        List<Tok> r = new List<Tok> { Tok.Word("CHAR") };
                        // Without a numeric size the cast has no length limit, where SQL Server's
                        // CAST to VARCHAR with no length cuts the text to 30 characters.
                        if (size != null && size.Kids.Count == 1 && size.Kids[0].Kind == K.Num) r.Add(size);
                        return r;
                    }
                case "FLOAT": case "REAL": return new List<Tok> { Tok.Word("DOUBLE") };
                // MariaDB's DATETIME cast without a precision keeps no fractional seconds, so the
                // sub-second part that SQL Server's DATETIME and DATETIME2 keep is dropped.
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return new List<Tok> { Tok.Word("DATETIME") };
                default: return ty;
            }
        }

        /// <summary>a + 'x' + b (a chain of '+' with a string operand) -> CONCAT(a, 'x', b).</summary>
        static List<Tok> Concat(List<Tok> t)
        {
            List<Tok> r = new List<Tok>();
            int i = 0;
            while (i < t.Count)
            {
                int end = Operand(t, i);
                if (end < 0) { r.Add(t[i++]); continue; }
                List<int> starts = new List<int> { i }, ends = new List<int> { end };
                while (end < t.Count && t[end].Kind == K.Op && t[end].S == "+")
                {
                    int e2 = Operand(t, end + 1);
                    if (e2 < 0) break;
                    starts.Add(end + 1); ends.Add(e2); end = e2;
                }
                bool str = false;
                if (starts.Count > 1)
                    for (int k = 0; k < starts.Count; k++) if (Stringy(t, starts[k], ends[k])) str = true;
                if (!str) { for (int k = i; k < ends[0]; k++) r.Add(t[k]); i = ends[0]; continue; }
                List<Tok> kids = new List<Tok>();
                for (int k = 0; k < starts.Count; k++)
                {
                    if (k > 0) kids.Add(Tok.Of(K.Comma, ","));
                    kids.AddRange(t.GetRange(starts[k], ends[k] - starts[k]));
                }
                // CONCAT joins every operand as text, while SQL Server converts the string to a
                // number when the other operand is numeric: 1 + '2' gives 3 there and '12' here.
                r.Add(Tok.Word("CONCAT"));
                r.Add(Tok.Grp(kids));
                i = end;
            }
            return r;
        }

        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "SET", "AS", "ON", "IN", "IS", "NULL", "CASE", "WHEN", "THEN", "ELSE", "END",
          "VALUES", "INTO", "LIKE", "BETWEEN", "EXISTS", "JOIN", "LEFT", "INNER", "ORDER", "GROUP", "BY", "UNION", "ALL", "DISTINCT" };

        /// <summary>End index of an operand starting at i (literal, variable, name, call, group), or -1.</summary>
        static int Operand(List<Tok> t, int i)
        {
            if (i >= t.Count) return -1;
            Tok x = t[i];
            switch (x.Kind)
            {
                case K.Str: case K.Num: case K.Var: case K.Global: case K.Group: return i + 1;
                case K.Name:
                    if (x.Parts.Count == 1 && !x.Quoted[0] && Keywords.Contains(x.Parts[0])) return -1;
                    return i + 1 < t.Count && t[i + 1].Kind == K.Group ? i + 2 : i + 1;
            }
            return -1;
        }

        static bool Stringy(List<Tok> t, int s, int e)
        {
            if (t[s].Kind == K.Str) return true;
            if (e - s == 2 && t[s].Kind == K.Name && t[s + 1].Kind == K.Group)
            {
                if (t[s].Is("CONCAT") || t[s].Is("SUBSTRING") || t[s].Is("REPLACE") || t[s].Is("LTRIM") || t[s].Is("RTRIM") || t[s].Is("UPPER") || t[s].Is("LOWER")) return true;
                foreach (Tok k in t[s + 1].Kids) if (k.Kind == K.Str) return true;
            }
            return false;
        }

        // ------------------------------------------------------------------ helpers
        static List<List<Tok>> SplitCommas(List<Tok> t, int from)
        {
            List<List<Tok>> r = new List<List<Tok>> { new List<Tok>() };
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Kind == K.Comma) r.Add(new List<Tok>());
                else r[r.Count - 1].Add(t[i]);
            }
            return r;
        }

        /// <summary>A table or procedure name as MariaDB wants it: db.object (dbo and linked servers dropped).</summary>
        static string ObjectName(Tok n)
        {
            List<string> p = new List<string>(n.Parts);
            List<bool> q = new List<bool>(n.Quoted);
            Normalize(p, q);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < p.Count; i++)
            {
                if (i > 0) sb.Append('.');
                sb.Append(q[i] || (p[i] != "*" && NeedsQuote(p[i])) ? "`" + p[i].Replace("`", "``") + "`" : p[i]);
            }
            return sb.ToString();
        }

        static void Normalize(List<string> p, List<bool> q)
        {
            if (p.Count < 2) return;
            bool star = p[p.Count - 1] == "*";
            int objects = star ? p.Count - 1 : p.Count;       // parts before a trailing .*
            if (objects >= 4) { p.RemoveAt(0); q.RemoveAt(0); objects--; }   // [server].db.schema.object
            for (int i = objects - 2; i >= 0 && objects >= 2; i--)
            {
                if (p[i] == "" || string.Equals(p[i], "dbo", StringComparison.OrdinalIgnoreCase))
                { p.RemoveAt(i); q.RemoveAt(i); objects--; }
            }
        }

        static bool NeedsQuote(string s)
        {
            if (s.Length > 0 && char.IsDigit(s[0])) return true;
            foreach (char c in s) if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$')) return true;
            return false;
        }

        /// <summary>Splits a procedure name into (database or null, name): [db].[dbo].[X], route.X, dbo.X, X.</summary>
        internal static void SplitProcName(string name, out string db, out string proc)
        {
            List<Tok> t = Tokenize(name);
            db = null; proc = name.Trim();
            if (t.Count != 1 || t[0].Kind != K.Name) return;
            List<string> p = new List<string>(t[0].Parts);
            List<bool> q = new List<bool>(t[0].Quoted);
            Normalize(p, q);
            proc = p[p.Count - 1];
            if (p.Count >= 2) db = p[p.Count - 2];
        }

        static string Emit(List<Tok> t)
        {
            StringBuilder sb = new StringBuilder();
            Tok prev = null;
            foreach (Tok x in t)
            {
                bool space = prev != null && x.Kind != K.Comma && !(x.Kind == K.Group && prev.Kind == K.Name);
                if (space) sb.Append(' ');
                switch (x.Kind)
                {
                    case K.Name: sb.Append(ObjectName(x)); break;
                    case K.Str: sb.Append('\'').Append(x.S.Replace("\\", "\\\\").Replace("'", "''")).Append('\''); break;
                    case K.Group: sb.Append('(').Append(Emit(x.Kids)).Append(')'); break;
                    default: sb.Append(x.S); break;
                }
                prev = x;
            }
            return sb.ToString();
        }
    }
}

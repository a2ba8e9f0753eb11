// Stand-in for QuickBooks Desktop behind the QBFC13 session manager, which needs QuickBooks on
// Windows. It keeps one company as an XML file: BeginSession opens the file named by the
// environment variable DALBEVIK_QB_COMPANY (SampleCompany.xml beside this file is a small sample;
// point the variable at a copy, since requests change the file).
//
// Conventions:
// - Every QBFC object is one proxy (Node) over an XML element, whatever interface it is cast to.
//   Element names are the interface member names. A getter of an interface type answers the child
//   element of that name: made on demand while a request is built, null where a record lacks it.
//   A getter named like the element itself answers the element (the OR choices of QBFC: an
//   IORItemRet over <ItemServiceRet> answers itself for ItemServiceRet and null for ItemGroupRet).
// - SetValue and GetValue write and read the element's text as the declared type (invariant
//   culture; bools true/false, dates yyyy-MM-dd, enums by name). Other plain members (OnError,
//   StatusCode...) are attributes, first letter in lower case as qbXML writes them.
// - Lists: a member XxxList is an element XxxList whose entries are elements Xxx; Append() adds an
//   empty entry, Add(value) one with that text, GetAt(i) and Count read them. A response's Detail
//   lists the records it answers (GetAt, Count); any other member called on it reads its first
//   record (the Ret of an add or mod).
// - IMsgSetRequest.AppendXxxRq() adds an element XxxRq; empty elements of a request are dropped.
//   DoRequests answers each with an element XxxRs (attributes statusCode, statusSeverity,
//   statusMessage; the records as children):
//   XxxQuery: the records XxxRet (ItemQuery: every Item...Ret; TermsQuery: every ...TermsRet)
//     that pass the request's filters: a YyyList of values (ListIDList, FullNameList, TxnIDList,
//     RefNumberList...) keeps the records whose Yyy is one of them (any case), a NameRangeFilter
//     keeps FromName <= FullName <= ToName; none found gives status 1. IncludeRetElementList is
//     not applied: whole records are answered.
//   XxxAdd: stores the request as a record XxxRet (inner ...Add elements become ...Ret) with a
//     new ListID, or TxnID and TxnNumber for transactions, EditSequence and times, and FullName
//     after Name. Every ...Ref gets both ListID and FullName of the record it names (by ListID any
//     record; by FullName one of its kind: TaxVendorRef a VendorRet, ItemSalesTaxRef any item).
//     A name in use gives status 3100, a reference to nothing 3140. A sale with lines gets
//     QuickBooks' Subtotal, SalesTaxTotal and TotalAmount.
//   XxxMod: finds the record by ListID or TxnID (3120 when missing), checks EditSequence (3200
//     when stale), puts the request's elements in place of the record's and answers the record.
// - The file is read for each DoRequests and written after a change, so every session of the
//   process sees the same company.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;

namespace QBFC13Lib
{
    public class QBSessionManagerClass : QBSessionManager
    {
        private static readonly object Lock = new object();
        private static readonly string[] Transactions =
            { "Invoice", "SalesReceipt", "SalesOrder", "CreditMemo", "Estimate", "ReceivePayment", "JournalEntry", "Deposit", "Check", "Bill", "Charge" };
        private string _file;

        public void OpenConnection(string appID, string appName)
        {
        }

        public void BeginSession(string qbFile, ENOpenMode openMode)
        {
            string file = string.IsNullOrEmpty(qbFile) ? Environment.GetEnvironmentVariable("DALBEVIK_QB_COMPANY") : qbFile;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new COMException("Could not start QuickBooks: no company file [" + file + "]. Set DALBEVIK_QB_COMPANY to a company XML file.");
            _file = file;
        }

        public void EndSession()
        {
            _file = null;
        }

        public void CloseConnection()
        {
        }

        public IMsgSetRequest CreateMsgSetRequest(string country, short qbXMLMajorVersion, short qbXMLMinorVersion)
        {
            return Node.Of<IMsgSetRequest>(new XElement("QBXMLMsgsRq"), true);
        }

        public IMsgSetResponse DoRequests(IMsgSetRequest request)
        {
            if (_file == null) throw new COMException("There is no QuickBooks session: BeginSession was not called.");
            XElement answers = new XElement("QBXMLMsgsRs");
            lock (Lock)
            {
                XDocument company = XDocument.Load(_file);
                bool changed = false;
                foreach (XElement rq in Node.ElementOf(request).Elements().Where(e => e.Name.LocalName.EndsWith("Rq")))
                {
                    XElement copy = new XElement(rq);
                    foreach (XElement e in copy.Descendants().Reverse().ToList())
                        if (!e.HasElements && e.Value == "") e.Remove();
                    answers.Add(Answer(company.Root, copy, ref changed));
                }
                if (changed) company.Save(_file);
            }
            return Node.Of<IMsgSetResponse>(answers, false);
        }

        private class Failure : Exception
        {
            public Failure(int code, string message) : base(message)
            {
                Code = code;
            }

            public int Code { get; }
        }

        private static XElement Status(string name, int code, string message, IEnumerable<XElement> records = null)
        {
            return new XElement(name, new XAttribute("statusCode", code), new XAttribute("statusSeverity", code == 0 || code == 1 ? "Info" : "Error"),
                new XAttribute("statusMessage", message), records);
        }

        private static XElement Answer(XElement company, XElement rq, ref bool changed)
        {
            string kind = rq.Name.LocalName.Substring(0, rq.Name.LocalName.Length - 2);
            string rs = kind + "Rs";
            try
            {
                if (kind.EndsWith("Query")) return Query(company, rq, kind.Substring(0, kind.Length - 5), rs);
                if (!kind.EndsWith("Add") && !kind.EndsWith("Mod")) throw new Failure(3250, "The request " + kind + " is not supported by this QuickBooks.");
                string type = kind.Substring(0, kind.Length - 3);
                XElement record = kind.EndsWith("Add") ? Add(company, rq, type) : Mod(company, rq, type);
                changed = true;
                return Status(rs, 0, "Status OK", new[] { new XElement(record) });
            }
            catch (Failure failure)
            {
                return Status(rs, failure.Code, failure.Message);
            }
        }

        private static bool IsOf(string type, string record)
        {
            return record == type + "Ret" || type == "Item" && record.StartsWith("Item") && record.EndsWith("Ret") ||
                   type == "Terms" && record.EndsWith("TermsRet");
        }

        private static bool Same(string value, XElement other)
        {
            return value != null && string.Equals(value, (string)other, StringComparison.OrdinalIgnoreCase);
        }

        private static XElement Query(XElement company, XElement rq, string type, string rs)
        {
            IEnumerable<XElement> found = company.Elements().Where(record => IsOf(type, record.Name.LocalName));
            foreach (XElement list in rq.Descendants().Where(e => e.Name.LocalName.EndsWith("List") && e.Name.LocalName != "IncludeRetElementList"))
            {
                string field = list.Name.LocalName.Substring(0, list.Name.LocalName.Length - 4);
                List<string> values = list.Elements(field).Select(value => value.Value).ToList();
                found = found.Where(record => values.Any(value => Same(value, record.Element(field))));
            }
            XElement range = rq.Descendants("NameRangeFilter").FirstOrDefault();
            if (range != null)
            {
                string from = (string)range.Element("FromName") ?? "", to = (string)range.Element("ToName");
                found = found.Where(record =>
                {
                    string name = (string)record.Element("FullName") ?? (string)record.Element("Name") ?? "";
                    return string.Compare(name, from, StringComparison.OrdinalIgnoreCase) >= 0 &&
                           (to == null || string.Compare(name, to, StringComparison.OrdinalIgnoreCase) <= 0);
                });
            }
            List<XElement> records = found.Select(record => new XElement(record)).ToList();
            return records.Count == 0
                ? Status(rs, 1, "A query request did not find a matching object in QuickBooks")
                : Status(rs, 0, "Status OK", records);
        }

        /// <summary>
        ///     The record's form of a request element: ...Add and ...Mod become ...Ret.
        /// </summary>
        private static XElement AsRecord(XElement e, string name = null)
        {
            name = name ?? e.Name.LocalName;
            foreach (string verb in new[] { "Add", "Mod" })
            {
                if (name.EndsWith(verb)) name = name.Substring(0, name.Length - 3) + "Ret";
                if (name.EndsWith(verb + "List")) name = name.Substring(0, name.Length - 7) + "RetList";
            }
            return new XElement(name, e.Attributes(), e.Nodes().Select(n => n is XElement c ? AsRecord(c) : n));
        }

        private static void Resolve(XElement company, XElement record, string type)
        {
            foreach (XElement reference in record.Descendants().Where(e => e.Name.LocalName.EndsWith("Ref")).ToList())
            {
                string what = reference.Name.LocalName.Substring(0, reference.Name.LocalName.Length - 3);
                string listId = (string)reference.Element("ListID"), fullName = (string)reference.Element("FullName");
                XElement target = company.Elements().FirstOrDefault(candidate => listId != null
                    ? listId == (string)candidate.Element("ListID")
                    : Same(fullName, candidate.Element("FullName")) && (what.Contains("Item") ? IsOf("Item", candidate.Name.LocalName)
                        : IsOf(what, candidate.Name.LocalName) || what.EndsWith(candidate.Name.LocalName.Substring(0, candidate.Name.LocalName.Length - 3))));
                if (target == null)
                    throw new Failure(3140, "There is an invalid reference to QuickBooks " + what + " \"" + (listId ?? fullName) + "\" in the " + type +
                                            ". QuickBooks error message: Invalid argument. The specified record does not exist in the list.");
                reference.ReplaceNodes(new XElement("ListID", (string)target.Element("ListID")), new XElement("FullName", (string)target.Element("FullName")));
            }
        }

        private static void CheckName(XElement company, XElement record)
        {
            string name = (string)record.Element("Name"), kind = record.Name.LocalName;
            if (company.Elements().Any(other => other != record && (other.Name.LocalName == kind || kind.StartsWith("Item") && other.Name.LocalName.StartsWith("Item")) &&
                                                Same(name, other.Element("FullName"))))
                throw new Failure(3100, "The name \"" + name + "\" of the list element is already in use.");
            record.Element("FullName")?.Remove();
            record.Element("Name")?.AddAfterSelf(new XElement("FullName", name));
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static XElement Add(XElement company, XElement rq, string type)
        {
            XElement record = AsRecord(rq, type + "Ret");
            Resolve(company, record, type);
            int next = (int?)company.Attribute("nextId") ?? 1;
            company.SetAttributeValue("nextId", next + 1);
            string id = (0x80000000L + next).ToString("X") + "-" + DateTimeOffset.Now.ToUnixTimeSeconds();
            bool transaction = Transactions.Contains(type);
            record.AddFirst(new XElement(transaction ? "TxnID" : "ListID", id), new XElement("TimeCreated", Now()), new XElement("TimeModified", Now()),
                new XElement("EditSequence", DateTimeOffset.Now.ToUnixTimeSeconds()), transaction ? new XElement("TxnNumber", next) : null);
            if (!transaction) CheckName(company, record);
            else Totals(company, record);
            company.Add(record);
            return record;
        }

        /// <summary>
        ///     QuickBooks' sums of a sale: Subtotal of its lines; SalesTaxTotal of the taxable lines
        ///     (by the line's sales tax code, else its item's) at the rate of its tax item, or of a tax
        ///     group's items together; TotalAmount.
        /// </summary>
        private static void Totals(XElement company, XElement record)
        {
            List<XElement> lines = record.Descendants().Where(e => e.Name.LocalName.EndsWith("LineRet") && e.Element("Amount") != null).ToList();
            if (lines.Count == 0) return;
            XElement Find(XElement reference) => reference == null ? null : company.Elements().FirstOrDefault(e => (string)e.Element("ListID") == (string)reference.Element("ListID"));
            decimal Rate(XElement tax) => tax == null ? 0m : (decimal?)tax.Element("TaxRate") ?? tax.Descendants("ItemSalesTaxRef").Sum(member => Rate(Find(member)));
            bool Taxable(XElement line) => (bool?)Find(line.Element("SalesTaxCodeRef") ?? Find(line.Element("ItemRef"))?.Element("SalesTaxCodeRef"))?.Element("IsTaxable") == true;
            decimal subtotal = lines.Sum(line => (decimal)line.Element("Amount")), rate = Rate(Find(record.Element("ItemSalesTaxRef")));
            decimal tax = Math.Round(lines.Where(Taxable).Sum(line => (decimal)line.Element("Amount")) * rate / 100m, 2, MidpointRounding.AwayFromZero);
            record.Add(new XElement("Subtotal", subtotal), new XElement("SalesTaxPercentage", rate), new XElement("SalesTaxTotal", tax),
                new XElement("TotalAmount", subtotal + tax));
        }

        private static XElement Mod(XElement company, XElement rq, string type)
        {
            string idName = rq.Element("TxnID") != null ? "TxnID" : "ListID", id = (string)rq.Element(idName);
            XElement record = company.Elements(type + "Ret").FirstOrDefault(candidate => id == (string)candidate.Element(idName));
            if (record == null) throw new Failure(3120, "Object \"" + id + "\" specified in the request cannot be found.");
            string sequence = (string)record.Element("EditSequence");
            if (sequence != (string)rq.Element("EditSequence"))
                throw new Failure(3200, "The provided edit sequence \"" + (string)rq.Element("EditSequence") + "\" is out-of-date.");
            XElement changes = AsRecord(rq);
            Resolve(company, changes, type);
            foreach (XElement change in changes.Elements().Where(e => e.Name.LocalName != idName && e.Name.LocalName != "EditSequence").ToList())
            {
                XElement old = record.Element(change.Name);
                if (old != null) old.ReplaceWith(change);
                else record.Add(change);
            }
            if (changes.Element("Name") != null) CheckName(company, record);
            record.SetElementValue("EditSequence", long.Parse(sequence) + 1);
            record.SetElementValue("TimeModified", Now());
            return record;
        }
    }

    /// <summary>
    ///     One XML element seen as any QBFC interface (see the conventions at the top of this file).
    /// </summary>
    internal class Node : RealProxy, IRemotingTypeInfo
    {
        private readonly XElement _element;
        private readonly bool _building;
        private readonly string _entries;

        private Node(XElement element, bool building, string entries = null) : base(typeof(IQBBase))
        {
            _element = element;
            _building = building;
            _entries = entries;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        internal static T Of<T>(XElement element, bool building)
        {
            return (T)new Node(element, building).GetTransparentProxy();
        }

        internal static XElement ElementOf(object proxy)
        {
            return ((Node)RemotingServices.GetRealProxy(proxy))._element;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            try
            {
                return new ReturnMessage(Answer((MethodInfo)call.MethodBase, call.InArgs), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        private object Wrap(XElement element, string entries = null)
        {
            return element == null ? null : new Node(element, _building, entries).GetTransparentProxy();
        }

        private object Answer(MethodInfo method, object[] args)
        {
            string name = method.IsSpecialName ? method.Name.Substring(4) : method.Name;
            Type type = method.ReturnType;
            if (method.DeclaringType == typeof(object))
                return name == "GetHashCode" ? _element.GetHashCode() : name == "Equals" ? (object)ReferenceEquals(args[0], GetTransparentProxy()) : _element.ToString();
            if (_entries != null)
            {
                IEnumerable<XElement> entries = _entries == "" ? _element.Elements() : _element.Elements(_entries);
                switch (name)
                {
                    case "Count": return entries.Count();
                    case "GetAt": return Wrap(entries.ElementAt((int)args[0]));
                    case "Append":
                        XElement entry = new XElement(_entries);
                        _element.Add(entry);
                        return Wrap(entry);
                    case "Add":
                        _element.Add(new XElement(_entries, Text(args[0])));
                        return null;
                }
                if (_entries == "") return new Node(_element.Elements().First(), _building).Answer(method, args);
            }
            switch (name)
            {
                case "SetValue":
                    _element.Value = method.DeclaringType == typeof(IQBDateType) ? Text(((DateTime)args[0]).Date) : Text(args[0]);
                    return null;
                case "GetValue": return Parse(_element.Value, type);
                case "ToXMLString": return "<?xml version=\"1.0\" ?>\n<QBXML>" + _element + "</QBXML>";
                case "ResponseList": return Wrap(_element, "");
            }
            if (method.DeclaringType == typeof(IResponse) && name == "Type")
                return Wrap(new XElement("Type", (short)(ENResponseType)Enum.Parse(typeof(ENResponseType), "rt" + _element.Name.LocalName)));
            if (method.DeclaringType == typeof(IResponse) && name == "Detail") return _element.HasElements ? Wrap(_element, "") : null;
            if (name.StartsWith("Append") && name.EndsWith("Rq"))
            {
                XElement request = new XElement(name.Substring(6));
                _element.Add(request);
                return Wrap(request);
            }
            string attribute = char.ToLowerInvariant(name[0]) + name.Substring(1);
            if (method.Name.StartsWith("set_"))
            {
                _element.SetAttributeValue(attribute, Text(args[0]));
                return null;
            }
            if (!type.IsInterface) return Parse((string)_element.Attribute(attribute), type);
            if (name == _element.Name.LocalName) return Wrap(_element);
            XElement child = _element.Element(name);
            if (child == null && _building) _element.Add(child = new XElement(name));
            bool list = name.EndsWith("List") && new[] { "GetAt", "Append", "Add" }.Any(listMethod => type.GetMethod(listMethod) != null);
            return Wrap(child, list ? name.Substring(0, name.Length - 4) : null);
        }

        private static string Text(object value)
        {
            switch (value)
            {
                case null: return "";
                case bool flag: return flag ? "true" : "false";
                case DateTime date: return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case double number: return number.ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object Parse(string text, Type type)
        {
            if (text == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

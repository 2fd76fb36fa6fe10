// Stands in for System.DirectoryServices.Protocols' search request and response classes.
using System.Collections.Generic;
using System.Text;

namespace System.DirectoryServices.Protocols
{
    /// <summary>
    /// Only Base exists in this stub; the library's enum also has OneLevel and Subtree.
    /// </summary>
    public enum SearchScope
    {
        Base
    }

    public enum ResultCode
    {
        InsufficientAccessRights = 50
    }

    public abstract class DirectoryRequest
    {
    }

    /// <summary>The filter is a presence filter "(attribute=*)", the one form the library sends.</summary>
    public class SearchRequest : DirectoryRequest
    {
        /// <summary>
        /// The request's parts are internal fields in this stub, while the library exposes them as
        /// public settable properties, with Attributes a StringCollection.
        /// </summary>
        internal readonly string DistinguishedName;
        internal readonly string Filter;
        internal readonly SearchScope Scope;
        internal readonly string[] Attributes;

        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            DistinguishedName = distinguishedName;
            Filter = ldapFilter;
            Scope = searchScope;
            Attributes = attributeList;
        }
    }

    public class DirectoryResponse
    {
        public ResultCode ResultCode { get; internal set; }
    }

    public class SearchResponse : DirectoryResponse
    {
        public List<SearchResultEntry> Entries { get; } = new List<SearchResultEntry>();
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(List<(int Tag, byte[] Value)> attributes)
        {
            foreach (var attribute in attributes)
            {
                var parts = Ber.Items(attribute.Value);
                var values = new DirectoryAttribute();
                foreach (var value in Ber.Items(parts[1].Value))
                    values.Add(Encoding.UTF8.GetString(value.Value));
                Attributes.Add(Encoding.UTF8.GetString(parts[0].Value), values);
            }
        }

        public SearchResultAttributeCollection Attributes { get; } = new SearchResultAttributeCollection();
    }

    /// <summary>Attributes by name, any case; a missing one is null.</summary>
    public class SearchResultAttributeCollection : Dictionary<string, DirectoryAttribute>
    {
        internal SearchResultAttributeCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public new DirectoryAttribute this[string attributeName] => TryGetValue(attributeName, out var attribute) ? attribute : null;
    }

    public class DirectoryAttribute : List<object>
    {
    }
}

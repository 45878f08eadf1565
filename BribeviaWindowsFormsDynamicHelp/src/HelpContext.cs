/*
 * A named help entry that holds keywords, attribute values and links, and decides whether it
 * applies to a set of target keywords and attributes. Its naming, indexing and change reporting
 * follow the same pattern as AttributeValue, with a HelpContextCollection as parent. Load rebuilds
 * the entry from an XML element, and ContextMatch compares the entry's keywords and attributes
 * with targets supplied by the caller.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Microsoft.VisualBasic.CompilerServices;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    [DefaultProperty("Name")]
    [DefaultEvent("Changed")]
    public class HelpContext
    {
        private int mIndex;
        private string mName;
        private string mId;
        private KeywordCollection mKeywords;
        private AttributeValueCollection mAttributes;
        private LinkCollection mLinks;
        private object mTag;
        private HelpContextCollection mParent;

        public event EventHandler<HelpContextCollectionItemChangeEventArgs> Changed;

        public HelpContext()
        {
            mIndex = -1;
            mName = "";
            mId = Guid.NewGuid().ToString("B");
            // The three collections start empty, so their getters do not return null before Load
            // runs.
            mKeywords = new KeywordCollection();
            mAttributes = new AttributeValueCollection();
            mLinks = new LinkCollection();
        }

        /// <summary>
        /// Only valid once the context belongs to a collection, since nothing else sets the parent.
        /// </summary>
        public void Remove()
        {
            mParent.RemoveByKey(mId);
        }

        [Browsable(false)]
        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        [DefaultValue(typeof(string), "")]
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (mParent == null)
                {
                    mName = value;
                }
                else
                {
                    // A lookup hit at this context's own index is accepted, so a name that
                    // resolves to this context can be set again; a hit at any other index throws.
                    int i = mParent.IndexOfKey(value);
                    if ((i == -1) | (i == mIndex))
                    {
                        mName = value;
                        this.InvokeItemChange("Name");
                    }
                    else
                    {
                        throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "value");
                    }
                }
            }
        }

        [Browsable(false)]
        public string Id
        {
            get
            {
                return mId;
            }
        }

        [Browsable(false)]
        public HelpContextCollection Parent
        {
            get
            {
                return mParent;
            }
        }

        [DefaultValue(typeof(object), "Nothing")]
        [Browsable(false)]
        public object Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;
            }
        }

        protected internal void SetIndex(int index)
        {
            mIndex = index;
        }

        protected internal void SetId(string id)
        {
            mId = id;
        }

        protected internal void SetParent(HelpContextCollection parent)
        {
            mParent = parent;
        }

        protected internal void InvokeItemChange(string propertyName)
        {
            // Collection handlers run first, then the context's own Changed handlers, with the
            // same event arguments.
            HelpContextCollectionItemChangeEventArgs e = new HelpContextCollectionItemChangeEventArgs(this, propertyName);
            if (mParent != null)
            {
                mParent.InvokeItemChange(e);
            }
            EventHandler<HelpContextCollectionItemChangeEventArgs> handler = Changed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public KeywordCollection Keywords
        {
            get
            {
                return mKeywords;
            }
        }

        public AttributeValueCollection Attributes
        {
            get
            {
                return mAttributes;
            }
        }

        public LinkCollection Links
        {
            get
            {
                return mLinks;
            }
        }

        /// <summary>
        /// Replaces all keywords, attributes and links, so collections taken before the call no
        /// longer belong to this context. Child nodes that are not elements, such as comments or
        /// text, are skipped.
        /// </summary>
        protected internal virtual bool Load(XmlElement element)
        {
            mKeywords = new KeywordCollection();
            mLinks = new LinkCollection();
            mAttributes = new AttributeValueCollection();
            // Name is written to the field directly, so there is no uniqueness check and no
            // Changed event; a missing attribute gives an empty name.
            mName = element.GetAttribute("Name");
            foreach (XmlElement childElement in element.SelectNodes("*"))
            {
                // Child names are lower-cased with the invariant culture, so Keywords, keywords
                // and KEYWORDS elements are all read; other child names are ignored.
                string elementName = childElement.Name.ToLower(CultureInfo.InvariantCulture);
                if (elementName == "keywords")
                {
                    foreach (XmlElement keywordElement in childElement.SelectNodes("*"))
                    {
                        // Each keyword child adds only its Name attribute; the child's element
                        // name is not checked.
                        this.mKeywords.Add(keywordElement.GetAttribute("Name"));
                    }
                }
                else if (elementName == "attributes")
                {
                    foreach (XmlElement attributeElement in childElement.SelectNodes("*"))
                    {
                        // A repeated non-empty attribute name, compared without regard to case,
                        // makes Add throw ArgumentException, which ends Load with the new
                        // collections partly filled.
                        this.mAttributes.Add(attributeElement.GetAttribute("Name"), attributeElement.GetAttribute("Value"));
                    }
                }
                else if (elementName == "links")
                {
                    foreach (XmlElement linkElement in childElement.SelectNodes("*"))
                    {
                        Link link = new Link();
                        // ID, LinkType and TopicID are copied only when present, so a missing one
                        // keeps the value the new Link starts with.
                        if (linkElement.Attributes.GetNamedItem("ID") != null)
                        {
                            link.SetId(linkElement.GetAttribute("ID"));
                        }
                        if (linkElement.Attributes.GetNamedItem("LinkType") != null)
                        {
                            // LinkType is stored as the enum's number, so LinkType="2" becomes
                            // (LinkType)2 after integer conversion.
                            link.LinkType = (LinkType)Conversions.ToInteger(linkElement.GetAttribute("LinkType"));
                        }
                        if (linkElement.Attributes.GetNamedItem("TopicID") != null)
                        {
                            link.TopicId = linkElement.GetAttribute("TopicID");
                        }
                        // LinkGroup and URL are always assigned, and GetAttribute gives an empty
                        // string for an absent attribute. The caption is the element's combined
                        // text content.
                        link.LinkGroup = linkElement.GetAttribute("LinkGroup");
                        link.Href = linkElement.GetAttribute("URL");
                        link.Caption = linkElement.InnerText;
                        this.mLinks.Add(link);
                    }
                }
            }
            // Every path that completes returns true; failures come out as exceptions.
            return true;
        }

        /// <summary>
        /// At least one target keyword must be among this context's keywords. Then a context with
        /// no attributes matches; otherwise one attribute equal in both name and value to any
        /// target attribute is enough.
        /// </summary>
        public virtual bool ContextMatch(KeywordCollection targetKeywords, AttributeValueCollection targetAttributes)
        {
            if (targetKeywords == null)
            {
                throw new ArgumentNullException("targetKeywords");
            }
            if (targetAttributes == null)
            {
                throw new ArgumentNullException("targetAttributes");
            }
            bool keywordMatched = false;
            foreach (Keyword keyword in targetKeywords)
            {
                if (this.Keywords.ContainsKey(keyword.Name))
                {
                    keywordMatched = true;
                    break;
                }
            }
            // An empty target keyword collection never matches, whatever the attributes.
            if (!keywordMatched)
            {
                return false;
            }
            if (this.mAttributes.Count == 0)
            {
                return true;
            }
            foreach (AttributeValue attribute in this.mAttributes)
            {
                foreach (AttributeValue targetAttribute in targetAttributes)
                {
                    // string.CompareTo is a culture-aware, case-sensitive comparison. For example,
                    // own attributes {Mode=Edit} checked against targets {Mode=Edit, User=Admin}
                    // return true, and against {Mode=View} return false.
                    if ((attribute.Name.CompareTo(targetAttribute.Name) == 0) && (attribute.Value.CompareTo(targetAttribute.Value) == 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

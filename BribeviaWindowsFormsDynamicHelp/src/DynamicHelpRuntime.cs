/*
 * Loads a help definition XML file into two collections, link groups and help contexts, and
 * answers which links apply to a given set of keywords and attributes. Load builds brand-new
 * collections rather than clearing the existing ones, so collection objects a caller got earlier
 * from HelpContexts or LinkGroups are no longer the ones the runtime uses. GetContextLinks walks
 * the contexts in stored order, asks each one whether it matches, and gathers the links of every
 * matching context into one new collection.
 */
using System;
using System.IO;
using System.Xml.XPath;
using Microsoft.VisualBasic;
using System.Xml;
using System.ComponentModel.Design;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Bribevia.Windows.Forms.DynamicHelp
{
	public class DynamicHelpRuntime
	{
		private string mFilename;
		
		private string mDefaultLinkGroupId;
		private HelpContextCollection mHelpContexts;
		private LinkGroupCollection mLinkGroups;
		public DynamicHelpRuntime()
		{
			mFilename = "";
			mDefaultLinkGroupId = "";
			mHelpContexts = new HelpContextCollection();
			mLinkGroups = new LinkGroupCollection();
		}
		public HelpContextCollection HelpContexts
		{
			get
			{
				return this.mHelpContexts;
			}
		}
		public LinkGroupCollection LinkGroups
		{
			get
			{
				return this.mLinkGroups;
			}
		}
		public string FileName
		{
			get
			{
				return this.mFilename;
			}
		}
		public string DefaultLinkGroupId
		{
			get
			{
				return this.mDefaultLinkGroupId;
			}
			set
			{
				this.mDefaultLinkGroupId = value;
			}
		}
		public virtual bool Load(string fileName)
		{
            HelpContext aContext;
			XmlDocument aDoc;
			LinkGroup aLinkGroup;
            // A missing file throws here, before any state changes, so the previously loaded
            // collections and FileName stay in place.
            if (!File.Exists(fileName))
                throw new IOException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "File '{0}' does not exist.", fileName));
			// The collections are replaced before parsing, so if the XML fails to load below, the
			// runtime is left with empty collections and the previous FileName.
			mLinkGroups = new LinkGroupCollection();
			mHelpContexts = new HelpContextCollection();
			aDoc = new XmlDocument();
			// With no resolver, the document's external references such as DTDs or external
			// entities are not fetched while loading.
			aDoc.XmlResolver = null;
			aDoc.Load(fileName);
			// Only element children are visited, so comments and text nodes directly under the
			// root are skipped.
			foreach ( XmlElement aEle in aDoc.DocumentElement.SelectNodes("*"))
			{
				// Element names are compared case-insensitively, and elements other than linkgroup
				// and context are ignored.
				switch (aEle.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "linkgroup":
                    aLinkGroup = new LinkGroup();
						aLinkGroup.Load(aEle);
						mLinkGroups.Add(aLinkGroup);
						break;
					case "context":
                    aContext = new HelpContext();
						aContext.Load(aEle);
                        mHelpContexts.Add(aContext);
						break;
				}
			}
			aDoc = null;
			mFilename = fileName;
			// The result is always true; every failure surfaces as an exception instead.
			return true;
		}
        
		public LinkCollection GetContextLinks(KeywordCollection keywords, AttributeValueCollection attributes)
		{
			LinkCollection aLinkColl = new LinkCollection();
			
			foreach ( HelpContext aContext in this.mHelpContexts)
			{
				// Contexts without links are skipped, and the links that are gathered keep the
				// order of their contexts.
				if (aContext.ContextMatch(keywords, attributes) && aContext.Links.Count > 0)
				{
					foreach ( Link aLink in aContext.Links)
						aLinkColl.Add(aLink);
				}
			}
			return aLinkColl;
		}
	}
}

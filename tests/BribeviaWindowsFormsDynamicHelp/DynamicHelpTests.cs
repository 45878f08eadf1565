/*
 * Tests a dynamic help runtime and viewer against a small help file. The runtime loads link groups
 * and contexts, then picks the contexts whose keywords and attributes match a query and gathers
 * their links. The viewer turns those links into HTML, grouped under their link groups. Each test
 * instance writes the shared XML to its own temporary file and deletes it in Dispose, so a test
 * that rewrites the file does not affect the others.
 */
using System;
using System.IO;
using System.Linq;
using Bribevia.Windows.Forms.DynamicHelp;
using Xunit;

namespace Tests.BribeviaWindowsFormsDynamicHelp
{
    public class DynamicHelpTests : IDisposable
    {
        /// <summary>
        /// Contexts pack and print share the keyword Pack, but pack also needs Mode=Auto; status
        /// matches none of the queries used here. The link in group none names a group that is not
        /// declared.
        /// </summary>
        const string Xml = @"<DynamicHelp>
  <LinkGroup ID='howto' Title='How to' Priority='2'><Glyph Static='howto.gif'/></LinkGroup>
  <LinkGroup ID='ref' Title='Reference' Priority='1'/>
  <Context Name='pack'>
    <Keywords><Keyword Name='Pack'/></Keywords>
    <Attributes><Attribute Name='Mode' Value='Auto'/></Attributes>
    <Links>
      <Link LinkGroup='howto' URL='pack.htm' TopicID='7'>Packing parts</Link>
      <Link LinkGroup='none' URL='lost.htm'>Never shown</Link>
    </Links>
  </Context>
  <Context Name='print'>
    <Keywords><Keyword Name='Print'/><Keyword Name='Pack'/></Keywords>
    <Links><Link LinkGroup='ref' URL='http://127.0.0.1/print' LinkType='1'>Printer reference</Link></Links>
  </Context>
  <Context Name='status'>
    <Keywords><Keyword Name='Status'/></Keywords>
    <Links><Link LinkGroup='ref' URL='status.htm'>Status</Link></Links>
  </Context>
</DynamicHelp>";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh temporary path.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public DynamicHelpTests() { File.WriteAllText(file, Xml); }
        public void Dispose() { File.Delete(file); }

        /// <summary>
        /// Records the host it is given and answers every query with keyword pack, in lower case,
        /// and Mode=Auto, which matches both pack and print.
        /// </summary>
        class Provider : IDynamicHelpContext
        {
            public IDynamicHelpHost Host;
            public void Initialize(IDynamicHelpHost host) { Host = host; }
            public void QueryContext(KeywordCollection keywords, AttributeValueCollection attributes)
            {
                keywords.Add("pack");
                attributes.Add("Mode", "Auto");
            }
        }

        /// <summary>
        /// Subclass only to reach the protected GenerateOutputHtml with a chosen query.
        /// </summary>
        class Viewer : DynamicHelpViewer
        {
            public string Html(KeywordCollection k, AttributeValueCollection a) { return GenerateOutputHtml(k, a); }
        }

        // The job: the viewer asks its provider for the context and shows the matching links,
        // grouped by link group in priority order; a help request from the provider reaches ShowingHelp.
        [Fact]
        public void ViewerShowsLinksOfProviderContext()
        {
            var provider = new Provider();
            using (var viewer = new Viewer())
            {
                // Initialize must hand the viewer to the provider as its host, which the next
                // assertion checks.
                viewer.Initialize(provider, file, "app.chm", "C:\\res");
                Assert.Same(viewer, provider.Host);
                var k = new KeywordCollection();
                var a = new AttributeValueCollection();
                provider.QueryContext(k, a);
                string html = viewer.Html(k, a);

                int refAt = html.IndexOf("<a href=\"http://127.0.0.1/print\">Printer reference</a>");
                int howtoAt = html.IndexOf("<a href=\"http://helplink/pack.htm\">Packing parts</a>");
                Assert.True(refAt > 0 && howtoAt > refAt, html);
                // The glyph is resolved against the resource folder C:\res, and the backslash
                // becomes a forward slash in the file URL.
                Assert.Contains("<img src=\"file://C:/res/howto.gif\"/>&nbsp;<b>How to</b>", html);
                // lost.htm belongs to group none, which is not declared, so it is left out even
                // though its context matches.
                Assert.DoesNotContain("lost.htm", html);
                Assert.DoesNotContain("status.htm", html);

                string shown = null;
                viewer.ShowingHelp += (s, e) => { shown = e.Href; e.CancelDefault = true; };
                // The request goes through the host the provider was given, as a provider would
                // send it.
                provider.Host.HelpRequest("http://helplink/pack.htm");
                Assert.Equal("http://helplink/pack.htm", shown);
            }
        }

        // Two link groups of the same priority are both shown, in file order.
        [Fact]
        public void GroupsOfTheSamePriorityAreBothShown()
        {
            // Both groups share priority 1. The ref link comes first in its context, but How to is
            // declared first, so its link must come first.
            File.WriteAllText(file, @"<DynamicHelp>
  <LinkGroup ID='howto' Title='How to' Priority='1'/>
  <LinkGroup ID='ref' Title='Reference' Priority='1'/>
  <Context Name='pack'>
    <Keywords><Keyword Name='Pack'/></Keywords>
    <Links>
      <Link LinkGroup='ref' URL='ref.htm'>Packing reference</Link>
      <Link LinkGroup='howto' URL='pack.htm'>Packing parts</Link>
    </Links>
  </Context>
</DynamicHelp>");
            using (var viewer = new Viewer())
            {
                viewer.Initialize(new Provider(), file, "app.chm", "C:\\res");
                string html = viewer.Html(Keys("Pack"), new AttributeValueCollection());
                int howtoAt = html.IndexOf(">Packing parts</a>");
                int refAt = html.IndexOf(">Packing reference</a>");
                Assert.True(howtoAt > 0 && refAt > howtoAt, html);
            }
        }

        // Comments in the help file, under the root or inside a context, are skipped.
        [Fact]
        public void RuntimeLoadsAFileWithComments()
        {
            File.WriteAllText(file, @"<DynamicHelp>
  <!-- groups -->
  <LinkGroup ID='ref' Title='Reference' Priority='1'/>
  <Context Name='print'>
    <!-- printing -->
    <Keywords><!-- one keyword --><Keyword Name='Print'/></Keywords>
    <Links><Link LinkGroup='ref' URL='print.htm'>Printer reference</Link></Links>
  </Context>
</DynamicHelp>");
            var help = new DynamicHelpRuntime();
            // Load reports success and keeps the path in FileName.
            Assert.True(help.Load(file));
            Assert.Equal(file, help.FileName);
            var links = help.GetContextLinks(Keys("Print"), new AttributeValueCollection());
            Assert.Equal("Printer reference", Assert.Single(links.Cast<Link>()).Caption);
        }

        [Fact]
        public void RuntimeLoadsContextsAndGathersLinksInContextOrder()
        {
            var help = new DynamicHelpRuntime();
            help.Load(file);
            var links = help.GetContextLinks(Keys("Pack"), new AttributeValueCollection());
            // "pack" needs Mode=Auto, so only "print" matches.
            Assert.Equal(1, links.Count);
            Assert.Equal("Printer reference", links[0].Caption);
            var attrs = new AttributeValueCollection();
            attrs.Add("Mode", "Auto");
            var both = help.GetContextLinks(Keys("Pack"), attrs);
            // With Mode=Auto, both pack and print match. Pack gives its two links, including the
            // one in the undeclared group, and print gives one, so the runtime itself does not
            // filter by group.
            Assert.Equal(3, both.Count);
            Assert.Equal("7", both[0].TopicId);
            // The pack link has no LinkType attribute and reads as a help topic; the print link,
            // with LinkType='1', reads as a URL.
            Assert.Equal(LinkType.HelpTopic, both[0].LinkType);
            Assert.Equal(LinkType.Url, both[2].LinkType);
        }

        [Theory]
        [InlineData("pack", "Mode", "Auto", true)]   // keyword lookup ignores case
        [InlineData("Print", "Mode", "Auto", false)] // no shared keyword
        [InlineData("Pack", "Mode", "auto", false)]  // attribute values compare ordinally
        [InlineData("Pack", "mode", "Auto", false)]  // so do attribute names
        public void ContextMatchNeedsKeywordAndOneEqualAttribute(string keyword, string name, string value, bool expected)
        {
            // The unrelated attribute comes first, so a match must not depend on the first
            // attribute alone.
            var ctx = new HelpContext();
            ctx.Keywords.Add("Pack");
            ctx.Attributes.Add("Other", "x");
            ctx.Attributes.Add("Mode", "Auto");
            var attrs = new AttributeValueCollection();
            attrs.Add(name, value);
            Assert.Equal(expected, ctx.ContextMatch(Keys(keyword), attrs));
        }

        [Fact]
        public void DuplicateKeysAreRefused()
        {
            var keys = Keys("Pack");
            // Keyword keys compare without case, so PACK collides with Pack.
            var ex = Assert.Throws<ArgumentException>(() => keys.Add("PACK"));
            Assert.StartsWith("A key with the same value already exists", ex.Message);
            // Context names collide the same way. Load lets the ArgumentException out instead of
            // returning false, even though the root element here is not DynamicHelp.
            File.WriteAllText(file, "<h><Context Name='a'/><Context Name='A'/></h>");
            Assert.Throws<ArgumentException>(() => new DynamicHelpRuntime().Load(file));
        }

        static KeywordCollection Keys(string name)
        {
            var k = new KeywordCollection();
            k.Add(name);
            return k;
        }
    }
}

/*
 * Checks that HtmlTextBlock turns an HTML string into a StackPanel of controls (TextBlocks of
 * styled Runs, Images and HyperlinkButtons) plus a Links list, how its options change that output,
 * and the two value converters. Each test calls Phone.NewApp first so that application resources
 * such as the accent brush exist. Runs and Link flatten a built control to a string so that a
 * whole result can be compared in one assert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DalsaBex.WindowsPhone.Controls;
using DalsaBex.WindowsPhone.Controls.Converters;
using Xunit;

namespace DalsaBex.Tests
{
    public class HtmlTextBlockTests
    {
        /// <summary>A block's inlines as text, each run marked B: bold, I: italic, U: underlined.</summary>
        static string Runs(object block)
        {
            // Every inline is cast to Run, so a block holding any other kind of inline makes the
            // helper throw; any non-null TextDecorations counts as underlined.
            return string.Join("|", ((TextBlock)block).Inlines.Cast<Run>().Select(r =>
                (r.FontWeight.Equals(FontWeights.Bold) ? "B:" : "") + (r.FontStyle.Equals(FontStyles.Italic) ? "I:" : "") +
                (r.TextDecorations != null ? "U:" : "") + r.Text));
        }

        static string Link(object element)
        {
            var link = (HyperlinkButton)element;
            return link.Content + " -> " + link.NavigateUri;
        }

        [Fact]
        public void HtmlBecomesBlocksRunsLinksAndImages()
        {
            Phone.NewApp();
            var block = new HtmlTextBlock();
            var parsed = 0;
            block.ContentParsed += (s, e) => parsed++;
            block.Text = "<p>Hi <b>bold</b> <i>it</i> <u>under</u> &amp; more</p><script>var x = \"<b>hidden</b>\";</script>" +
                "<ul><li>one</li></ul><img src=\"http://example.com/a.png\" /><a href=\"http://example.com/x\">the <b>site</b></a> see " +
                "http://example.com/y and @bob<br/>end<object><param name=\"movie\" value=\"http://www.youtube.com/v/abc123?fs=1\"></param></object>";

            // Setting Text parses at once and raises ContentParsed a single time, before Content
            // is read.
            Assert.Equal(1, parsed);
            var children = ((StackPanel)block.Content).Children;
            // The script element disappears entirely, including the tags inside its string, and
            // the &amp; entity comes out as a plain ampersand.
            Assert.Equal("Hi |B:bold|I:it|U:under| & more", Runs(children[0]));
            // A list item becomes its own block, whose first run is the "* " bullet.
            Assert.Equal("* |one", Runs(children[1]));
            Assert.Equal("http://example.com/a.png", ((BitmapImage)((Image)children[2]).Source).UriSource.OriginalString);
            Assert.Equal("the site -> http://example.com/x", Link(children[3]));
            Assert.Equal(" see ", Runs(children[4]));
            // An address written in plain text becomes a link showing the address itself; the
            // <br/> later ends the current block, so "end" is a separate TextBlock.
            Assert.Equal("http://example.com/y -> http://example.com/y", Link(children[5]));
            Assert.Equal(" and ", Runs(children[6]));
            // A name starting with @ becomes a link to that Twitter profile.
            Assert.Equal("@bob -> http://twitter.com/@bob", Link(children[7]));
            Assert.Equal("end", Runs(children[8]));
            // An object whose movie parameter points at a YouTube player becomes a "Watch on
            // YouTube" link to the watch page for the same video id.
            Assert.Equal("Watch on YouTube -> http://www.youtube.com/watch?v=abc123", Link(children[9]));
            Assert.Equal(10, children.Count);
            var accent = ((SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"]).Color;
            Assert.Equal(accent, ((SolidColorBrush)((HyperlinkButton)children[3]).Foreground).Color);
            // Links lists the Twitter user last, even though it appears before the video in the
            // text.
            Assert.Equal(new[] { "http://example.com/x", "http://example.com/y", "http://www.youtube.com/watch?v=abc123", "http://twitter.com/@bob" },
                block.Links.Select(l => l.Url));

            // Other tags that begin with "a", a script closed in capitals, relative and unquoted sources.
            block.Text = "<p><abbr>HTML</abbr> page</p><script>x</SCRIPT>after<img alt=\"pic\" src = images/b.png><a href=\"about.html\">about</a>";
            children = ((StackPanel)block.Content).Children;
            // abbr is not mistaken for an anchor, and the capitalised </SCRIPT> still ends the
            // script, so "after" survives.
            Assert.Equal(new[] { "HTML| page", "after" }, children.OfType<TextBlock>().Select(Runs));
            // Spaces around = and an unquoted src still produce the image, and the relative path
            // is kept as written.
            Assert.Equal("images/b.png", ((BitmapImage)children.OfType<Image>().Single().Source).UriSource.OriginalString);
            Assert.Equal("about -> about.html", Link(children.Last()));
        }

        [Fact]
        public void TheControlsOptionsShapeWhatIsBuilt()
        {
            Phone.NewApp();
            var cut = new HtmlTextBlock { MaxTextLength = 12, MoreText = "...", LineHeightIncrement = 6 };
            cut.SetValue(HtmlTextBlock.TextProperty, "<p>first part</p><p>second part</p><p>third part</p>");
            var blocks = ((StackPanel)cut.Content).Children.Cast<TextBlock>().ToArray();
            // "first part" has 10 characters and fits within MaxTextLength 12; the remaining
            // paragraphs are replaced by a single block holding MoreText.
            Assert.Equal(new[] { "first part", "..." }, blocks.Select(Runs));
            // The 36 includes the LineHeightIncrement of 6, and BlockLineHeight makes every line
            // of the block use that height.
            Assert.Equal(36, blocks[0].LineHeight);
            Assert.Equal(LineStackingStrategy.BlockLineHeight, blocks[0].LineStackingStrategy);

            var plain = new HtmlTextBlock { LinksEnabled = false, LinkTwitterUsers = false, EnableHtmlFontStyles = false };
            plain.Text = "<b>x</b> <u>@bob</u> http://e.com/";
            // With these options Content is a single TextBlock rather than a StackPanel, bold and
            // underline are dropped, and neither the @ name nor the address becomes a link.
            Assert.Equal("x|@bob| |http://e.com/", Runs(plain.Content));
            // The address is still recorded in Links although it is shown as a Run, while the @
            // name is not recorded.
            Assert.Equal(new[] { "http://e.com/" }, plain.Links.Select(l => l.Url));

            plain.Text = null;
            // A null Text leaves an empty StackPanel.
            Assert.Empty(((StackPanel)plain.Content).Children);
        }

        [Fact]
        public void ConvertersTurnListsIntoBrushesAndStringsIntoGuids()
        {
            Phone.NewApp();
            var has = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            var none = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            var brushes = new GroupToBrushValueConverter { HasItemsBrush = has, NoItemsBrush = none };
            // A non-empty Group gets HasItemsBrush and an empty list gets NoItemsBrush; a value
            // that is not a list, such as 5, gets null.
            Assert.Same(has, brushes.Convert(new Group<string>("g", new[] { "a" }), null, null, null));
            Assert.Same(none, brushes.Convert(new List<int>(), null, null, null));
            Assert.Null(brushes.Convert(5, null, null, null));

            var guids = new GuidConverter();
            var guid = Guid.NewGuid();
            Assert.Equal(guid, guids.Convert(guid.ToString(), null, null, null));
            // Unparsable and null strings become Guid.Empty instead of throwing, and ConvertBack
            // returns "" for anything that is not a Guid.
            Assert.Equal(Guid.Empty, guids.Convert("not a guid", null, null, null));
            Assert.Equal(Guid.Empty, guids.Convert(null, null, null, null));
            Assert.Equal(guid.ToString(), guids.ConvertBack(guid, null, null, null));
            Assert.Equal("", guids.ConvertBack("x", null, null, null));
        }
    }
}

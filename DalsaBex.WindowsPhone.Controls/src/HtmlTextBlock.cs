/*
 * Renders an HTML fragment as a mix of wrapped text blocks, hyperlink buttons and images. Setting
 * Text triggers GenerateChildren, which runs ParseHtml to turn the tags and the text between them
 * into a flat list of RawText, LinkText, ImageText and LineBreakText items. It then optionally
 * splits @ and # words into links, raises ContentParsed, and groups the list into UI elements that
 * become the control's Content. The parse shares per-instance counters (textLength, moreAdded,
 * isVeryFirst) that are reset at the start of each ParseHtml, and Links is rebuilt on every parse
 * as link items are created.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DalsaBex.WindowsPhone.Controls
{
    /// <summary>
    /// Provides a control for displaying text containing HTML elements.
    /// </summary>
    public partial class HtmlTextBlock : UserControl
    {
        public HtmlTextBlock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// List of URLs and captions for any links
        /// </summary>
        public List<Link> Links { get; private set; }

        #region MoreText

        /// <summary>
        /// Text to show when text has been trimmed
        /// </summary>
        public string MoreText
        {
            get { return (string)GetValue(MoreTextProperty); }
            set { SetValue(MoreTextProperty, value); }
        }

        /// <summary>
        /// Default caption appended when the visible text exceeds MaxTextLength; it is inserted as
        /// ordinary text, so it takes the bold, italic and underline state in effect at the cut.
        /// </summary>
        public static readonly DependencyProperty MoreTextProperty =
            DependencyProperty.Register("MoreText", typeof(string), typeof(HtmlTextBlock), new PropertyMetadata(" ... (more) ... "));

        #endregion

        #region LinksTextColor

        /// <summary>
        /// Links color
        /// </summary>
        public Brush LinkBrush
        {
            get { return (Brush)GetValue(LinkBrushProperty); }
            set { SetValue(LinkBrushProperty, value); }
        }


        /// <summary>
        /// The default is read from the application resources once, when the static field is
        /// initialized, so every instance shares that brush unless LinkBrush is set.
        /// </summary>
        public static readonly DependencyProperty LinkBrushProperty =
            DependencyProperty.Register("LinkBrush", typeof(Brush), typeof(HtmlTextBlock),
            new PropertyMetadata(Application.Current.Resources["PhoneAccentBrush"] as Brush));

        #endregion

        #region MaxTextLength

        /// <summary>
        /// Maximum length of visible text before saying "more"
        /// </summary>
        public int MaxTextLength
        {
            // Zero, the default, or any negative value disables truncation, since every length
            // check requires maxTextLength > 0.
            get { return (int)GetValue(MaxTextLengthProperty); }
            set { SetValue(MaxTextLengthProperty, value); }
        }

        /// <summary>
        /// Copies the new value into the maxTextLength field that the parsing methods test; nothing
        /// is re-rendered here, so a new limit takes effect only when Text next changes.
        /// </summary>
        private static void MaxTextLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HtmlTextBlock).maxTextLength = (int)e.NewValue;
        }

        // Using a DependencyProperty as the backing store for MaxTextLength.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxTextLengthProperty =
            DependencyProperty.Register("MaxTextLength", typeof(int), typeof(HtmlTextBlock),
            new PropertyMetadata(0, MaxTextLengthChanged));

        #endregion

        #region LinkTwitterUsers

        /// <summary>
        /// Automatically convert @ mentions and #tags into links
        /// </summary>
        public bool LinkTwitterUsers
        {
            get { return (bool)GetValue(LinkTwitterUsersProperty); }
            set { SetValue(LinkTwitterUsersProperty, value); }
        }

        public static readonly DependencyProperty LinkTwitterUsersProperty =
            DependencyProperty.Register("LinkTwitterUsers", typeof(bool), typeof(HtmlTextBlock), new PropertyMetadata(true));

        #endregion

        #region LineHeightIncrement

        /// <summary>
        /// Adds additional space between paragraphs (a paragraph is text that is delineated by an HTML element such as a new line break).
        /// </summary>
        public double LineHeightIncrement
        {
            get { return (double)GetValue(LineHeightIncrementProperty); }
            set { SetValue(LineHeightIncrementProperty, value); }
        }

        /// <summary>
        /// Zero, the default, leaves line height automatic; any other value switches the text
        /// blocks to a fixed line height (see CreateTextBlock).
        /// </summary>
        public static readonly DependencyProperty LineHeightIncrementProperty =
            DependencyProperty.Register("LineHeightIncrement", typeof(double), typeof(HtmlTextBlock), new PropertyMetadata(0.0));

        #endregion


        #region EnableHtmlFontStyles

        /// <summary>
        /// Parses the font styles from HTML (bold, italicized, underlined)
        /// </summary>
        public bool EnableHtmlFontStyles
        {
            get { return (bool)GetValue(EnableHtmlFontStylesProperty); }
            set { SetValue(EnableHtmlFontStylesProperty, value); }
        }

        /// <summary>
        /// When false, CreateRawText and CreateLinkText clear the bold, italic and underline flags,
        /// so style tags are still consumed but produce plain text.
        /// </summary>
        public static readonly DependencyProperty EnableHtmlFontStylesProperty =
            DependencyProperty.Register("EnableHtmlFontStyles", typeof(bool), typeof(HtmlTextBlock), new PropertyMetadata(true));

        #endregion


        #region LinksEnabled

        /// <summary>
        /// Renders any links as hyperlinks that can be clicked.
        /// </summary>
        public bool LinksEnabled
        {
            get { return (bool)GetValue(LinksEnabledProperty); }
            set { SetValue(LinksEnabledProperty, value); }
        }

        /// <summary>
        /// When false, LinkText items fall into the RawText branch of
        /// BuildUICollectionFromTextContent and render as plain runs; they are still collected in
        /// Links.
        /// </summary>
        public static readonly DependencyProperty LinksEnabledProperty =
            DependencyProperty.Register("LinksEnabled", typeof(bool), typeof(HtmlTextBlock), new PropertyMetadata(true));
        #endregion

        #region Text

        /// <summary>
        /// HTML text to decode
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Text is the only property whose change rebuilds the content; the other properties are
        /// only read during that rebuild, so set them before Text for them to apply.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(HtmlTextBlock), new PropertyMetadata(null, StaticPropertyChangedCallback));

        /// <summary>
        /// Runs on every Text change, including a change to null or empty, which parses to no items
        /// and leaves an empty StackPanel as Content.
        /// </summary>
        private static void StaticPropertyChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var htmlTextBlock = sender as HtmlTextBlock;
            if (htmlTextBlock != null)
            {
                htmlTextBlock.ConvertTextToElements();
            }
        }

        private void ConvertTextToElements()
        {
            GenerateChildren(Text);
        }


        #endregion

        #region GenerateChildren method

        /// <summary>
        /// Decodes the html, removing HTML entities and tags and replacing them with valid XAML entities and
        /// TextBlocks
        /// </summary>
        private void GenerateChildren(string text)
        {
            // Recreated before parsing because CreateLinkText appends to it; ContentParsed
            // handlers therefore see only the links from this parse.
            Links = new List<Link>();

            var textElements = ParseHtml(text);

            // should we extract hash tags and @usernames and convert them into links?
            if (LinkTwitterUsers)
            {
                // Runs on the flat list before any UI exists, so the inserted LinkText items are
                // grouped like any other link.
                ExtractTwitterUsersAndHashtags(textElements);
            }

            // Raised once every text and link item, including @ and # links, is known, but before
            // Content is replaced.
            Utilities.SafeRaise(ContentParsed, this, EventArgs.Empty);

            // create a UI Collection from the Text Content List
            var textUiElements = BuildUICollectionFromTextContent(textElements);

            // optimize for the simple case where there is only one child
            if (textUiElements.Count() == 1)
            {
                // A lone element becomes Content directly without a panel; zero elements fall
                // through and give an empty StackPanel.
                Content = textUiElements.First();
                return;
            }

            // otherwise put all the text elements inside a stack panel
            var panel = new StackPanel();
            Content = panel;

            foreach (var textElement in textUiElements)
            {
                panel.Children.Add(textElement);
            }
        }

        #endregion

        #region ParseHtml

        /// <summary>
        /// Breaks the text up into a series of text and link elements
        /// </summary>
        private List<ITextContent> ParseHtml(string text)
        {
            // Reset the per-parse counters shared with StringToTextContent: characters counted so
            // far, whether MoreText has been emitted, and whether any line has been emitted yet.
            textLength = 0;
            moreAdded = false;
            isVeryFirst = true;

            var textElements = new List<ITextContent>();

            // return empty text content if no html
            if (String.IsNullOrEmpty(text))
            {
                return textElements;
            }

            Regex tagFinder = TagFinder;

            Match currentMatch = tagFinder.Match(text);

            int lastIdx = 0;
            // Nesting counters rather than flags, so <b><strong>x</strong> y</b> keeps y bold. A
            // stray closing tag can make a counter negative, which the > 0 tests treat as off.
            int boldCount = 0;
            int italicsCount = 0;
            int underlineCount = 0;
            // Collapses runs of break-producing tags: after some text, <p><br/></p> yields a
            // single LineBreakText.
            bool wasLastALinebreak = false;

            // A failed Match reports Index 0 and Length 0, so the Length test ends the loop once
            // no further tag is found.
            while (currentMatch.Index >= 0 && currentMatch.Length > 0)
            {
                // Add the text leading up to the match as text content
                var extractedElements = ExtractHtmlText(text, lastIdx, currentMatch.Index, tagFinder,
                    boldCount > 0, italicsCount > 0, underlineCount > 0);
                // Moves past the tag; the anchor and script branches overwrite this to skip their
                // whole contents.
                lastIdx = currentMatch.Index + currentMatch.Length;

                // Only non-empty results reset wasLastALinebreak, so nothing or only whitespace
                // between two break tags does not produce a second break.
                if (extractedElements.FirstOrDefault() != null)
                {
                    textElements.AddRange(extractedElements);
                    wasLastALinebreak = false;
                }

                // Process the HTML Element
                bool isEnd = currentMatch.Value.StartsWith("</");
                // Tags are compared in lower case, but link URLs are cut from currentMatch.Value
                // so they keep their original case.
                string lowerCaseTag = currentMatch.Value.ToLower();

                //<br />
                if (lowerCaseTag.Contains("<p") || lowerCaseTag == "</p>" || lowerCaseTag == "<p />" || lowerCaseTag.Contains("<br") || lowerCaseTag == "</li>")
                {
                    // No break is emitted before any content, so leading <p> or <br> tags are
                    // dropped.
                    if (textElements.Count > 0 && !wasLastALinebreak)
                    {
                        textElements.Add(new LineBreakText());
                        wasLastALinebreak = true;
                    }
                }
                else if (lowerCaseTag == "<b>" || lowerCaseTag == "</b>" || lowerCaseTag == "<strong>" || lowerCaseTag == "</strong>")
                {
                    boldCount += (isEnd ? -1 : 1);
                }
                else if (lowerCaseTag == "<i>" || lowerCaseTag == "</i>" || lowerCaseTag == "<em>" || lowerCaseTag == "</em>")
                {
                    italicsCount += (isEnd ? -1 : 1);
                }
                else if (lowerCaseTag == "<u>" || lowerCaseTag == "</u>")
                {
                    underlineCount += (isEnd ? -1 : 1);
                }
                //<a href="link"> 
                else if (lowerCaseTag.StartsWith("<a ") || lowerCaseTag == "<a>" || lowerCaseTag == "</a>")
                {
                    // openCloseTag spans from <a ...> through the matching </a>, or to the end of
                    // text when none follows.
                    string openCloseTag = ExtractTagContent(text, currentMatch, "</a>");
                    // The + 4 is the length of </a>, so a link is emitted only when something sits
                    // between the tags. Example: <a href='x'>Hi</a> is 18 chars against a 12-char
                    // opening tag, and 18 > 16; <a href='x'></a> is 16 and is skipped.
                    if (openCloseTag.Length > lowerCaseTag.Length + 4)
                    {
                        int index = lowerCaseTag.IndexOf("href");
                        // href cannot sit at index 0 because the tag starts with '<', so > 0 means
                        // it was found.
                        if (index > 0)
                        {
                            //Look for #39, #34 or = [usually surrounded by whitespace], then find the next index of href
                            int newIndex = lowerCaseTag.IndexOfAny(new Char[] { '"', '\'' }, index) + 1;
                            // IndexOfAny returned -1, so the + 1 gave 0: the value is unquoted and
                            // starts after the '='.
                            if (newIndex <= 0)
                            {
                                newIndex = lowerCaseTag.IndexOf("=", index) + 1;
                            }
                            if (newIndex > 0)
                            {
                                index = newIndex;

                                // find the last instance of ' or " or = and find the next white space
                                int wsIndex = lowerCaseTag.IndexOfAny(new Char[] { '"', '\'' }, index);
                                // A quoted value ends at the next quote; otherwise it ends at the
                                // next space or '>'. Example: <a href=page> has '=' at 7, so the
                                // URL runs from 8 to the '>' at 12, giving page.
                                if (wsIndex < 0)
                                {
                                    wsIndex = lowerCaseTag.IndexOfAny(new Char[] { ' ', '>' }, index);
                                }

                                string commentLink = currentMatch.Value.Substring(index, wsIndex - index);
                                // The caption is everything between the opening tag and the last
                                // four characters (the closing </a>), with nested tags then
                                // stripped; an empty or blank caption becomes Link.
                                string commentStr = openCloseTag.Substring(lowerCaseTag.Length, openCloseTag.Length - lowerCaseTag.Length - 4);

                                // Strip tags.
                                commentStr = TagFinder.Replace(commentStr, "");
                                if (String.IsNullOrWhiteSpace(commentStr))
                                {
                                    commentStr = "Link";
                                }

                                textElements.Add(CreateLinkText(commentStr, commentLink, boldCount > 0, italicsCount > 0, underlineCount > 0));
                            }
                        }
                    }

                    // Resume after the whole anchor span so its caption is not emitted again as
                    // plain text; this applies even when no link was produced.
                    lastIdx = currentMatch.Index + openCloseTag.Length;
                }
                else if (lowerCaseTag.StartsWith("<img"))
                {
                    // src="link", src='link' or src=link, with or without spaces around the =
                    Match source = Regex.Match(currentMatch.Value, @"src\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);

                    // Only the URL is kept; an img tag without a src attribute adds nothing.
                    if (source.Success)
                        textElements.Add(new ImageText { ImageUrl = source.Groups[1].Value });
                }
                else if (lowerCaseTag.Contains("<script"))
                {
                    // Scan forward tag by tag for </script>, ignoring case; the script body is
                    // never emitted as text.
                    Match endMatch = tagFinder.Match(text, currentMatch.Index + 1);
                    while (endMatch.Success && endMatch.Value.ToLower() != "</script>")
                    {
                        // keep hitting the trailing tags until we find the closing match for the script tag
                        endMatch = tagFinder.Match(text, endMatch.Index + 1);
                    }

                    // need to skip all content in between off the bat.
                    currentMatch = endMatch;
                    // Without a closing tag, lastIdx jumps to the end of text, so everything after
                    // <script> is dropped and the next match fails, ending the loop.
                    lastIdx = endMatch.Success ? currentMatch.Index + currentMatch.Length : text.Length;
                }
                else if (lowerCaseTag.Contains("<object"))
                {
                    string openCloseTag = ExtractTagContent(text, currentMatch, "</object>");
                    string matchString = "http://www.youtube.com/v/";
                    // Only an object whose markup contains the embedded-video prefix becomes a
                    // link. start > prefix length tells a found prefix apart from IndexOf
                    // returning -1, and the video id is the text between the prefix and the next
                    // '?'.
                    int start = openCloseTag.IndexOf(matchString) + matchString.Length;

                    if (start > matchString.Length)
                    {
                        string videoId = openCloseTag.Substring(start, openCloseTag.IndexOf("?", start + 1) - start);

                        string commentLink = String.Format(YouTubeWatchLink, videoId);

                        textElements.Add(CreateLinkText("Watch on YouTube", commentLink, boldCount > 0, italicsCount > 0, underlineCount > 0));
                    }
                }
                else if (lowerCaseTag.Contains("<li"))
                {
                    // Add another line and a bullet point for list items (such as within an ingredient or pattern list)
                    textElements.Add(CreateRawText("* ", boldCount > 0, italicsCount > 0, underlineCount > 0));
                }

                // Searches from lastIdx rather than from the match end, so skipped anchor and
                // script contents are not rescanned.
                currentMatch = tagFinder.Match(text, lastIdx);

                // Checked once per tag. Example: with MaxTextLength 10 and text
                // abcdefghijklmno<br>more, the first 15-char line is added whole because the first
                // line is exempt, so moreAdded stays false. After the <br>, 15 > 10, so MoreText
                // is added here and parsing ends. When StringToTextContent has already added
                // MoreText, moreAdded prevents a second copy.
                if (maxTextLength > 0 && textLength > maxTextLength)
                {
                    if (!moreAdded)
                    {
                        // Add "..." to indicate a truncated message.
                        textElements.Add(CreateRawText(MoreText, boldCount > 0, italicsCount > 0, underlineCount > 0));
                    }
                    return textElements;
                }

            }

            // Text after the last tag, or the whole string when there are no tags, goes through
            // the same decoding and URL detection.
            var extractedEl = StringToTextContent(text.Substring(lastIdx), (boldCount > 0), (italicsCount > 0), (underlineCount > 0));
            if (extractedEl.FirstOrDefault() != null)
            {
                textElements.AddRange(extractedEl);
            }

            return textElements;
        }

        /// <summary>
        /// Returns the slice of itemText from the start of match through the first later tag equal
        /// to closingTag, compared without case. Nested tags of the same kind are not counted, and
        /// a missing closing tag extends the slice to the end of text.
        /// </summary>
        private string ExtractTagContent(string itemText, Match match, string closingTag)
        {
            var tagFinder = TagFinder;
            var closeTagMatch = tagFinder.Match(itemText, match.Index + 1);
            while (closeTagMatch.Success && String.Compare(closeTagMatch.Value, closingTag, StringComparison.OrdinalIgnoreCase) != 0)
            {
                closeTagMatch = tagFinder.Match(itemText, closeTagMatch.Index + 1);
            }


            int startIdx = match.Index;
            int endIdx = closeTagMatch.Success ? closeTagMatch.Index + closeTagMatch.Length : itemText.Length;

            return itemText.Substring(startIdx, endIdx - startIdx);
        }

        #endregion

        #region BuildUICollectionFromTextContent

        /// <summary>
        /// Turns the flat content list into UI elements, merging consecutive RawText items into one
        /// wrapped TextBlock of Runs.
        /// </summary>
        private IEnumerable<UIElement> BuildUICollectionFromTextContent(List<ITextContent> textElements)
        {
            var uiElements = new List<UIElement>();

            // if nothing's there, return an empty collection
            if (textElements.Count == 0)
            {
                return uiElements;
            }

            // attempts to group content together
            TextBlock txt = null;
            for (int i = 0; i < textElements.Count; i++)
            {
                ITextContent text = textElements[i];
                if (text != null)
                {
                    // A line break, image or link closes the current TextBlock, so the next
                    // RawText starts a new block below it.
                    if (text is LineBreakText)
                    {
                        txt = null;
                    }
                    else if (text is ImageText)
                    {
                        txt = null;
                        var imgInfo = text as ImageText;

                        // Images are capped at 400 high, scaled uniformly and inset 20 on each
                        // side; the URL may be relative or absolute.
                        var img = new Image
                        {
                            Source = new BitmapImage(new Uri(imgInfo.ImageUrl, UriKind.RelativeOrAbsolute)),
                            Margin = new Thickness(20, 0, 20, 0),
                            MaxHeight = 400,
                            Stretch = Stretch.Uniform
                        };

                        uiElements.Add(img);
                    }
                    else if (text is LinkText && LinksEnabled)
                    {
                        // LinkText derives from RawText, so this test must come before the RawText
                        // branch; with LinksEnabled false a link falls through and is shown as
                        // plain text.
                        txt = null;
                        var link = CreateLink(text as LinkText);
                        uiElements.Add(link);
                    }
                    else if (text is RawText)
                    {
                        if (txt == null)
                        {
                            txt = CreateTextBlock();
                            uiElements.Add(txt);
                        }

                        Run run = CreateTextRun(text as RawText);
                        txt.Inlines.Add(run);
                    }
                }
            }

            return uiElements;
        }

        #endregion

        private void ExtractTwitterUsersAndHashtags(List<ITextContent> textElements)
        {
            for (int i = 0; i < textElements.Count; i++)
            {
                var textElement = textElements[i] as RawText;
                if (textElement != null)
                {
                    string text = textElement.Text;
                    Match match = TwitterFinder.Match(text);

                    int lastIdx = 0;

                    while (match.Index >= 0 && match.Length > 0)
                    {
                        // add text before the link
                        string beforeText = text.Substring(lastIdx, match.Index - lastIdx);
                        if (!String.IsNullOrEmpty(beforeText))
                        {
                            // Inserting at i pushes the current element right; ++i keeps i
                            // pointing at it.
                            textElements.Insert(i, CreateRawText(beforeText, textElement.IsBold, textElement.IsItalics, textElement.IsUnderlined));
                            ++i;

                        }
                        // add the link
                        string link = text.Substring(match.Index, match.Length);
                        // The link target is a fixed profile address prefix followed by the
                        // matched word, including its @ or # sign.
                        textElements.Insert(i, CreateLinkText(link, "http://twitter.com/" + link, textElement.IsBold, textElement.IsItalics, textElement.IsUnderlined));
                        ++i;

                        lastIdx = match.Index + match.Length;

                        match = TwitterFinder.Match(text, lastIdx);
                    }

                    // put any trailing text after the last link
                    if (lastIdx >= 0 && lastIdx < text.Length)
                    {
                        string last = text.Substring(lastIdx);
                        // With no match, lastIdx is 0 and the text is reassigned unchanged.
                        textElement.Text = last;
                    }
                    else
                    {
                        // Nothing follows the last word, so the emptied element is removed; --i
                        // offsets the loop's ++i so the next element is not skipped.
                        textElements.Remove(textElement);
                        --i;
                    }
                }
            }
        }

        #region Utility Methods

        private string DecodeHtml(string text)
        {
            return System.Net.HttpUtility.HtmlDecode(text);
        }

        private TextBlock CreateTextBlock()
        {
            TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap };

            if (LineHeightIncrement != 0)
            {
                // it's possible to have lines with different font size; if LineHeight is NaN,
                // then the size would be computed to best fit with the particular line;
                // otherwise the specific LineHeight is used; since user will always want to use
                // the same line height, set this to a value equal to the default height for the
                // currently selected font (30) plus the specified increment
                text.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                text.LineHeight = 30 + LineHeightIncrement;
            }

            return text;
        }

        private bool ExtractText(TextBlock txt, string source, int startidx, int endidx,
            Regex tagFinder, bool isBold, bool isItalics)
        {
            try
            {
                string comment = source.Substring(startidx, endidx - startidx);
                comment = tagFinder.Replace(comment, "");

                return AddStringToTextBlock(txt, isBold, isItalics, comment);
            }
            catch
            {
                return false;
            }
        }

        private bool AddStringToTextBlock(TextBlock txt, bool isBold, bool isItalics, string text)
        {
            string[] comment = DesignerProperties.IsInDesignTool ? DesignDecoder(text) : RuntimeDecoder(text);

            if (comment.Length == 0)
            {
                return false;
            }

            bool isFirst = true;
            foreach (string str in comment)
            {
                textLength += str.Length;

                if (!isVeryFirst && maxTextLength > 0 && textLength > maxTextLength)
                {
                    txt.Inlines.Add(MoreText);
                    moreAdded = true;
                    return !isFirst;
                }

                if (!isFirst)
                {
                    txt.Inlines.Add(new LineBreak());
                }

                if (!isItalics && !isBold)
                {
                    txt.Inlines.Add(str);
                }
                else
                {

                    txt.Inlines.Add(CreateTextRun(str, isBold, isItalics, EnableHtmlFontStyles));
                }
                isVeryFirst = false;
                isFirst = false;
            }

            return true;
        }

        protected virtual Run CreateTextRun(string text, bool isBold, bool isItalics, bool htmlFontStylesEnabled)
        { 
            return new Run
                  {
                        FontWeight = isBold && EnableHtmlFontStyles ? FontWeights.Bold : FontWeights.Normal,
                        FontStyle = isItalics && EnableHtmlFontStyles ? FontStyles.Italic : FontStyles.Normal,
                        Text = text
                  };
        }

        /// <summary>
        /// Builds the Run for a RawText. The style flags were already combined with
        /// EnableHtmlFontStyles in CreateRawText, so they are used as is, and underline maps to
        /// TextDecorations.
        /// </summary>
        internal virtual Run CreateTextRun(RawText text)
        {
            var run = new Run
            {
                FontWeight = text.IsBold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = text.IsItalics ? FontStyles.Italic : FontStyles.Normal,
                Text = text.Text
            };

            if (text.IsUnderlined)
            {
                run.TextDecorations = TextDecorations.Underline;
            }

            return run;
        }

        /// <summary>
        /// Each link is a separate left-aligned HyperlinkButton coloured with LinkBrush and opening
        /// in a new target; the -12 side margins pull the button outward by 12 on each side.
        /// </summary>
        internal virtual HyperlinkButton CreateLink(LinkText text)
        {
            return new HyperlinkButton
            {
                FontWeight = text.IsBold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = text.IsItalics ? FontStyles.Italic : FontStyles.Normal,
                Content = text.Text,
                Foreground = LinkBrush,
                TargetName = "_blank",
                NavigateUri = new Uri(text.LinkUrl, UriKind.RelativeOrAbsolute),
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(-12, 0, -12, 0)
            };
        }

        /// <summary>
        /// In the designer, text is neither decoded nor split, so it stays a single line.
        /// </summary>
        private static string[] DesignDecoder(string input)
        {
            return new[] { input };
        }

        /// <summary>
        /// HTML-decodes, splits on '\n' and drops lines that are empty or whitespace-only; kept
        /// lines are not trimmed. Example: a, a blank line and b give the two lines a and b.
        /// </summary>
        private static string[] RuntimeDecoder(string input)
        {
            var results = System.Net.HttpUtility.HtmlDecode(input)
                          .Split(new[] { '\n' })
                          .Where(s => !String.IsNullOrEmpty(s.Trim()));

            return results.ToArray();
        }

        #endregion

        #region ExtractHtmlText

        /// <summary>
        /// Any exception, such as a negative length when endidx precedes startidx, yields an empty
        /// sequence instead of failing the parse.
        /// </summary>
        private IEnumerable<ITextContent> ExtractHtmlText(string source, int startidx, int endidx,
            Regex tagFinder, bool isBold, bool isItalics, bool isUnderlined)
        {
            try
            {
                string comment = source.Substring(startidx, endidx - startidx);
                return StringToTextContent(comment, isBold, isItalics, isUnderlined);
            }
            catch
            {
                return new ITextContent[0];
            }
        }

        /// <summary>
        /// Converts one span of text into content items. Each decoded line adds to textLength,
        /// lines after the first are preceded by a LineBreakText, and URLs inside a line become
        /// LinkText between RawText pieces.
        /// </summary>
        private IEnumerable<ITextContent> StringToTextContent(string text, bool isBold,
            bool isItalics, bool isUnderlined)
        {
            var results = new List<ITextContent>();
            string[] comment = DesignerProperties.IsInDesignTool ? DesignDecoder(text) : RuntimeDecoder(text);

            if (comment.Length == 0)
            {
                return new ITextContent[0];
            }

            bool isFirst = true;
            foreach (string str in comment)
            {
                textLength += str.Length;

                // The limit is checked before a line is emitted and never on the very first line
                // of the parse, so that line always appears whole. Once the limit is crossed,
                // MoreText ends the results and moreAdded tells ParseHtml not to add it again.
                if (!isVeryFirst && maxTextLength > 0 && textLength > maxTextLength)
                {
                    results.Add(CreateRawText(MoreText, isBold, isItalics, isUnderlined));
                    moreAdded = true;
                    return results;
                }

                if (!isFirst)
                {
                    results.Add(new LineBreakText());
                }

                // Check for links within string.
                var match = LinkFinder.Match(str);
                var lastChunkEndPoint = 0;

                // Example: a line reading see, a URL, then now yields RawText "see ", a LinkText
                // whose caption and target are both the URL, and RawText " now".
                while (match.Index >= 0 && match.Length > 0)
                {
                    var beforeText = str.Substring(lastChunkEndPoint, match.Index - lastChunkEndPoint);
                    if (!string.IsNullOrEmpty(beforeText))
                    {
                        results.Add(CreateRawText(beforeText, isBold, isItalics, isUnderlined));
                    }

                    var link = str.Substring(match.Index, match.Length);
                    results.Add(CreateLinkText(link, link, isBold, isItalics, isUnderlined));

                    lastChunkEndPoint = match.Index + match.Length;

                    match = LinkFinder.Match(str, lastChunkEndPoint);
                }

                // put any trailing text after the last link
                if (lastChunkEndPoint >= 0 && lastChunkEndPoint < str.Length)
                {
                    var last = str.Substring(lastChunkEndPoint);
                    if (!string.IsNullOrEmpty(last))
                    {
                        results.Add(CreateRawText(last, isBold, isItalics, isUnderlined));
                    }
                }

                isVeryFirst = false;
                isFirst = false;
            }

            return results;
        }

        /// <summary>
        /// Style flags are ANDed with EnableHtmlFontStyles here, so disabling it strips formatting
        /// from every raw item regardless of tags.
        /// </summary>
        internal virtual ITextContent CreateRawText(string text, bool isBold, bool isItalics, bool isUnderlined)
        {
            return new RawText
                   {
                       Text = text,
                       IsBold = isBold && EnableHtmlFontStyles,
                       IsItalics = isItalics && EnableHtmlFontStyles,
                       IsUnderlined = isUnderlined && EnableHtmlFontStyles
                   };
        }

        /// <summary>
        /// Every call also records the caption and URL in Links, including links later rendered as
        /// plain text when LinksEnabled is false.
        /// </summary>
        internal virtual ITextContent CreateLinkText(string text, string linkUrl, bool isBold, bool isItalics, bool isUnderlined)
        {
            var link = new Link { Caption = text, Url = linkUrl };
            Links.Add(link);

            return new LinkText
                   {
                       Text = text,
                       LinkUrl = linkUrl,
                       IsBold = isBold && EnableHtmlFontStyles,
                       IsItalics = isItalics && EnableHtmlFontStyles,
                       IsUnderlined = isUnderlined && EnableHtmlFontStyles
                   };
        }

        /// <summary>
        /// Format string for the video watch link; {0} receives the video id cut from an embedded
        /// object.
        /// </summary>
        public const string YouTubeWatchLink = "http://www.youtube.com/watch?v={0}";

        // Pattern for recognizing URL's  
        private static readonly Regex LinkFinder = new Regex(@"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Mirror of MaxTextLength kept in sync by MaxTextLengthChanged; zero or less means no
        /// limit.
        /// </summary>
        private int maxTextLength;
        /// <summary>
        /// Characters of decoded text counted so far in the current parse; tags and line breaks are
        /// not counted.
        /// </summary>
        private int textLength;
        /// <summary>
        /// Set once StringToTextContent has emitted MoreText.
        /// </summary>
        private bool moreAdded;
        /// <summary>
        /// True until the first line is emitted, which exempts that line from truncation.
        /// </summary>
        private bool isVeryFirst;

        /// <summary>
        /// Matches @ or # followed by letters, digits or underscores; the sign is part of the match
        /// and so of the link text.
        /// </summary>
        private static readonly Regex TwitterFinder = new Regex(@"[@#]([A-Za-z0-9_]+)", RegexOptions.IgnoreCase);
        /// <summary>
        /// Lazily matches from '&lt;' to the first following '&gt;', spanning newlines, so each tag
        /// ends at its first '&gt;'.
        /// </summary>
        private static readonly Regex TagFinder = new Regex("<(.|\n)+?>", RegexOptions.IgnoreCase);

        #endregion

        /// <summary>
        /// Raised from GenerateChildren after parsing and before the UI is rebuilt; Links is
        /// complete at that point.
        /// </summary>
        public event EventHandler ContentParsed;
    }
}

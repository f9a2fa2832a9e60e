/*
 * Holds a table of source-to-target strings loaded from a text file and uses it to translate plain
 * strings and WPF tooltip content. Tooltip texts go through TranslateContent, which skips ids
 * recorded in HandledTooltipTranslations, and each translated tooltip records its id so it is not
 * looked up again. Flow-document tooltips get one id per inline, built from the given id and a
 * running count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;


namespace BraveLix
{
    public class TranslateFile
    {
        /// <summary>
        /// Maps source text to translation; values are never null but may be empty, and an empty
        /// value makes Translate return the source.
        /// </summary>
        private Dictionary<string, string> Table = new Dictionary<string, string>();
        /// <summary>
        /// Ids whose tooltip content has already been replaced; that text now holds the
        /// translation, so it is not looked up a second time.
        /// </summary>
        private List<string> HandledTooltipTranslations = new List<string>();

        public void Load(string strFilename)
        {
            // Entries from an earlier Load are dropped; File.ReadAllLines throws if the file
            // cannot be read, leaving the table empty.
            Table.Clear();

            string[] lines = File.ReadAllLines(strFilename);

            string strIn = null;
            string strOut = null;

            foreach (string strLine in lines)
            {
                // Lines are read in pairs, the first holding the source in brackets and the next
                // the translation: "[Open]" then "[Ouvrir]" gives Table["Open"] = "Ouvrir".
                if (strIn != null)
                {
                    strIn = ExtractString(strIn);
                    // A first line without brackets is not kept, so it and the line after it are
                    // both skipped; a last unpaired line is ignored.
                    if (strIn != null)
                    {
                        strOut = ExtractString(strLine);

                        // A translation line without brackets drops the pair, and the next line
                        // starts a new one.
                        if (strOut != null)
                        {
                            // A source given again takes its later translation.
                            Table[strIn] = strOut;
                        }

                        strIn = null;                        
                    }
                }
                else
                {
                    strIn = strLine;
                }
            }
        }

        public string Translate(string strIn)        
        {
            // Text from "#$" on is tried away only after an exact lookup fails: for "Save#$menu"
            // the whole string is looked up first, then "Save".
            int comment = strIn.IndexOf("#$");
            string strOut = null;

            if (!Table.TryGetValue(strIn, out strOut))
            {
                if (comment >= 0)
                {
                    strIn = strIn.Substring(0, comment);

                    if (Table.TryGetValue(strIn, out strOut))
                    {
                        return string.IsNullOrEmpty(strOut) ? strIn : strOut;
                    }
                }

                // With no match the text comes back as given, cut before "#$" if it holds one.
                return strIn;
            }

            return string.IsNullOrEmpty(strOut) ? strIn : strOut;
        }

        private string ExtractString(string strSrc)
        {
            // Takes the text between the first '[' and the last ']': "[a [b] c]" gives "a [b] c",
            // and "[]" gives an empty string.
            int first = strSrc.IndexOf('[');
            int last = strSrc.LastIndexOf(']');
            if (first < 0 || last < 0 || first > last)
                return null;

            return strSrc.Substring(first + 1, last - first - 1);
        }

        public object TranslateTooltipString(object obj, string id)
        {
            object ret = obj;

            // Non-string tooltips are returned unchanged; TranslateTooltipObjectContent handles
            // TextBlock and StackPanel content.
            if (obj is string)
            {
                string translated = TranslateContent((string)obj, id);

                // Empty text is not marked; any other text is marked even without a table entry,
                // since TranslateContent then returns it as it is.
                if (!string.IsNullOrEmpty(translated))
                {
                    ret = translated;
                    MarkAsTranslated(id);
                }
            }
            return ret;
        }

        public void TranslateTooltipObjectContent(object obj, string id)
        {
            if (obj != null)
            {
                // Other content types and null are left untouched.
                if (obj is System.Windows.Controls.TextBlock)
                {
                    System.Windows.Controls.TextBlock tb = (System.Windows.Controls.TextBlock)obj;

                    TranslateTextBlock(tb, id);
                }
                else if (obj is System.Windows.Controls.StackPanel)
                {
                    System.Windows.Controls.StackPanel sp = (System.Windows.Controls.StackPanel)obj;
                    
                    TranslateStackPanel(sp, id);
                }
            }
        }

        private void TranslateTextBlock(System.Windows.Controls.TextBlock tb, string id)
        {
            string translated = TranslateContent(tb.Text, id);

            if(!string.IsNullOrEmpty(translated))
            {
                tb.Text = translated;
                MarkAsTranslated(id);
            }
        }

        private void TranslateStackPanel(System.Windows.Controls.StackPanel sp, string id)        
        {
            // Each TextBlock child is looked up under the same id, so once one of them is marked
            // the later ones keep their text.
            foreach (UIElement child in sp.Children)
            {
                System.Windows.Controls.TextBlock tb = child as System.Windows.Controls.TextBlock;
                if (tb != null)
                {
                    TranslateTextBlock(tb, id);
                }
                else
                {
                    System.Windows.Controls.FlowDocumentScrollViewer sv = child as System.Windows.Controls.FlowDocumentScrollViewer;

                    if (sv != null)
                    {
                        TranslateFlowDocumentScrollViewer(sv, id);
                    }
                }
            }
        }

        private void TranslateFlowDocumentScrollViewer(System.Windows.Controls.FlowDocumentScrollViewer sv, string id)
        {
            int count = 0;

            // Only List blocks at the top of the document are walked, down to the inlines of the
            // paragraphs in their items; other blocks are skipped.
            for (Block block = sv.Document.Blocks.FirstBlock; block != null; block = block.NextBlock)
            {
                if (block is List)
                {
                    List list = (List)block;

                    for (ListItem listItem = list.ListItems.FirstListItem; listItem != null; listItem = listItem.NextListItem)
                    {
                        for (Block listItemBlock = listItem.Blocks.FirstBlock; listItemBlock != null; listItemBlock = listItemBlock.NextBlock)
                        {
                            if (listItemBlock is Paragraph)
                            {
                                Paragraph para = (Paragraph)listItemBlock;

                                for (Inline inline = para.Inlines.FirstInline; inline != null; inline = inline.NextInline)
                                {
                                    // Text of the current run
                                    string text = inline.ContentStart.GetTextInRun(LogicalDirection.Forward);

                                    // Inlines are numbered across the whole document, giving ids
                                    // such as "tip0" and "tip1" for the id "tip".
                                    string translated = TranslateContent(text, id + count.ToString());

                                    if (!string.IsNullOrEmpty(translated))
                                    {
                                        // Length of deleted text
                                        inline.ContentStart.DeleteTextInRun(text.Length);

                                        // String to insert
                                        inline.ContentStart.InsertTextInRun(translated);

                                        MarkAsTranslated(id + count.ToString());
                                    }
                                    // The count grows for every inline, translated or not, so each
                                    // inline keeps the same id on later calls.
                                    count++;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void MarkAsTranslated(string id)
        {
            // Null or empty ids are never recorded, and an id is stored at most once.
            if (!string.IsNullOrEmpty(id) && !HandledTooltipTranslations.Contains(id))
            {
                HandledTooltipTranslations.Add(id);
            }
        }

        private void UnmarkAsTranslated(string id)
        {
            if (!string.IsNullOrEmpty(id) && HandledTooltipTranslations.Contains(id))
            {
                HandledTooltipTranslations.Remove(id);
            }
        }

        private bool AlreadyTranslated(string id)
        {
            return HandledTooltipTranslations.Contains(id);
        }

        private string TranslateContent(string contents, string id)
        {
            string translatedContents = contents;

            // For a marked id the contents come back as they are, and callers write them back
            // unchanged.
            if (!AlreadyTranslated(id))
            {
                translatedContents = Translate(contents);
                if (string.IsNullOrEmpty(translatedContents))
                    translatedContents = contents;
            }

            return translatedContents;
        }
    }
}

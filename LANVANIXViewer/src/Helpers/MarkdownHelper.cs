/*
 * Converts markdown text into a WPF FlowDocument with headings, horizontal rules, nested bullet
 * lists, pipe tables, fenced code blocks, and bold or italic text. ConvertMarkdownToFlowDocument
 * reads the text line by line and keeps at most one paragraph, list, table or code block open. It
 * adds that block to the document when a line of another kind, a blank line or the end of the text
 * closes it. Tables and code blocks are collected as raw lines and built when closed, and nested
 * lists are tracked on a stack by indent. LoadMarkdownFromFile returns either a file's text or a
 * markdown error message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LANVANIXViewer.Helpers
{
    public static class MarkdownHelper
    {
        /// <summary>
        /// Each line takes the first rule that matches, in this order: code fence, line inside a
        /// code block, blank line, table row, heading, line starting with "---", bullet item, then
        /// plain text. Headings and rules are added at once, while other blocks stay open in the
        /// locals below. Each line's trailing '\r' is trimmed, so both LF and CRLF text work.
        /// </summary>
        public static FlowDocument ConvertMarkdownToFlowDocument(string markdown)
        {
            var document = new FlowDocument
            {
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 14,
                TextAlignment = TextAlignment.Left,
                PagePadding = new Thickness(0)
            };

            // Parse markdown content with improved list hierarchy handling
            string[] lines = markdown.Split('\n');
            // Consecutive text lines are gathered here until something closes the paragraph.
            Paragraph? currentParagraph = null;
            // Root of the open bullet list; nested lists sit inside its items, so only this root
            // is ever added to the document.
            List? currentList = null;
            // The top of the stack is the list that receives items at the current indent, and the
            // root stays at the bottom.
            Stack<List> listStack = new Stack<List>(); // Track nested list levels
            // Level, from GetIndentLevel, of the last list item added.
            int currentIndentLevel = -1; // -1 means not in a list
            // True between an opening and a closing fence line; the fence lines themselves are not
            // kept.
            bool inCodeBlock = false;
            List<string>? tableLines = null;
            // Lines inside the open fence, kept verbatim including leading spaces.
            List<string>? codeBlockLines = null;

            // Adds the open paragraph, list and table to the document. Each line that starts
            // another kind of block calls it first, so at most one of the three is open and the
            // blocks keep the order of their lines.
            void FlushOpenBlocks()
            {
                // A paragraph with no inlines is dropped rather than added empty.
                if (currentParagraph != null && currentParagraph.Inlines.Count > 0)
                {
                    document.Blocks.Add(currentParagraph);
                    currentParagraph = null;
                }
                if (currentList != null)
                {
                    // Reset list state
                    while (listStack.Count > 0)
                    {
                        listStack.Pop();
                    }
                    document.Blocks.Add(currentList);
                    currentList = null;
                    currentIndentLevel = -1;
                }
                if (tableLines != null)
                {
                    document.Blocks.Add(BuildMarkdownTable(tableLines));
                    tableLines = null;
                }
            }
            
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                
                // Check for code block markers
                if (line.StartsWith("```"))
                {
                    // Any line starting with three backticks opens or closes a fence, and text
                    // after the backticks is ignored.
                    if (!inCodeBlock)
                    {
                        // Start of code block
                        FlushOpenBlocks();
                        inCodeBlock = true;
                        codeBlockLines = new List<string>();
                        continue;
                    }
                    else
                    {
                        // End of code block
                        inCodeBlock = false;
                        if (codeBlockLines != null)
                        {
                            document.Blocks.Add(BuildCodeBlock(codeBlockLines));
                            codeBlockLines = null;
                        }
                        continue;
                    }
                }
                
                // If we're in a code block, collect lines
                if (inCodeBlock)
                {
                    // Markdown syntax inside a fence is kept as literal text.
                    codeBlockLines?.Add(line);
                    continue;
                }
                
                // Skip empty lines for paragraph breaks, but handle list breaks
                if (string.IsNullOrWhiteSpace(line))
                {
                    // Outside a fence, a blank line closes every open block, so text lines
                    // separated by a blank line become two paragraphs.
                    FlushOpenBlocks();
                    continue;
                }

                // Check for table
                if (line.StartsWith("|"))
                {
                    // Only a '|' in the first column counts as a table row, so an indented row
                    // falls through to the other rules. The first row flushes other open blocks,
                    // and later rows are only appended.
                    if (tableLines == null)
                    {
                        FlushOpenBlocks();
                        tableLines = new List<string>();
                    }
                    tableLines.Add(line);
                    continue;
                }
                
                // If we had collected table lines, build the table now
                if (tableLines != null)
                {
                    // Any other non-blank line ends the table; nothing else can be open here,
                    // because starting the table flushed it.
                    document.Blocks.Add(BuildMarkdownTable(tableLines));
                    tableLines = null;
                }

                // Headers
                if (line.StartsWith("# "))
                {
                    // Heading text becomes one plain Run, so '*' markers in it show as typed. A
                    // line such as "#### x" matches none of the three prefixes and becomes
                    // paragraph text.
                    FlushOpenBlocks();
                    var heading = new Paragraph(new Run(line.Substring(2)))
                    {
                        FontSize = 24,
                        FontWeight = FontWeights.Bold,
                        Margin = new Thickness(0, 24, 0, 12)
                    };
                    document.Blocks.Add(heading);
                }
                else if (line.StartsWith("## "))
                {
                    FlushOpenBlocks();
                    var heading = new Paragraph(new Run(line.Substring(3)))
                    {
                        FontSize = 20,
                        FontWeight = FontWeights.SemiBold,
                        Margin = new Thickness(0, 20, 0, 8)
                    };
                    document.Blocks.Add(heading);
                }
                else if (line.StartsWith("### "))
                {
                    FlushOpenBlocks();
                    var heading = new Paragraph(new Run(line.Substring(4)))
                    {
                        FontSize = 16,
                        FontWeight = FontWeights.SemiBold,
                        Margin = new Thickness(0, 16, 0, 8)
                    };
                    document.Blocks.Add(heading);
                }
                // Horizontal rule
                else if (line.StartsWith("---"))
                {
                    // Any line beginning with three dashes, such as "----" or "--- x", becomes an
                    // empty paragraph whose top border draws the rule, and the rest of the line is
                    // dropped.
                    FlushOpenBlocks();
                    var hr = new Paragraph
                    {
                        BorderBrush = Brushes.Gray,
                        BorderThickness = new Thickness(0, 1, 0, 0),
                        Margin = new Thickness(0, 16, 0, 16),
                        Padding = new Thickness(0)
                    };
                    document.Blocks.Add(hr);
                }
                // List items (with indentation support)
                else if (line.TrimStart().StartsWith("- ") || line.TrimStart().StartsWith("* "))
                {
                    // Example: "    - x" has four leading spaces, which is level 2. "**bold**" is
                    // not an item, because its second character is '*'.
                    int indentLevel = GetIndentLevel(line);
                    var listText = line.TrimStart().Substring(2);
                    
                    // Create root list if needed
                    if (currentList == null)
                    {
                        // The root level is the first item's own indent, so that item never takes
                        // the nesting branch below.
                        FlushOpenBlocks();
                        currentList = new List
                        {
                            MarkerStyle = TextMarkerStyle.Disc,
                            Margin = new Thickness(0, 0, 0, 12),
                            Padding = new Thickness(40, 0, 0, 0)
                        };
                        listStack.Push(currentList);
                        // The first item's indent is the root level, however far it is indented.
                        currentIndentLevel = indentLevel;
                    }
                    
                    // Handle indent level changes
                    List targetList = currentList;
                    // A deeper item opens exactly one nested list, however many levels deeper it
                    // is. The list goes inside the last item of the list on top of the stack, so
                    // it renders beneath that item. Its marker is a circle only at level 1 and a
                    // square at any other level.
                    if (indentLevel > currentIndentLevel)
                    {
                        // Need to create a nested list
                        // Nested lists use "circle" style by default (like Word)
                        // First level nesting is circle, second level is square
                        var nestedList = new List
                        {
                            MarkerStyle = indentLevel == 1 ? TextMarkerStyle.Circle : TextMarkerStyle.Square,
                            Margin = new Thickness(0, 0, 0, 0),
                            Padding = new Thickness(20, 0, 0, 0)
                        };
                        
                        // Add nested list to the parent list item
                        if (listStack.Count > 0)
                        {
                            var parentList = listStack.Peek();
                            // Get the last list item from the parent list
                            if (parentList.ListItems.Count > 0)
                            {
                                ListItem? lastItem = null;
                                foreach (ListItem item in parentList.ListItems)
                                {
                                    lastItem = item;
                                }
                                if (lastItem != null)
                                {
                                    // Add nested list to the last item
                                    lastItem.Blocks.Add(nestedList);
                                }
                            }
                        }
                        
                        listStack.Push(nestedList);
                        targetList = nestedList;
                    }
                    else if (indentLevel < currentIndentLevel)
                    {
                        // Pop back to appropriate level
                        int levelsToPop = currentIndentLevel - indentLevel;
                        // Example: with the root, level 1 and level 2 lists on the stack, an item
                        // at level 0 pops twice and lands on the root. The loop stops with one
                        // list left, so the root is never popped.
                        for (int j = 0; j < levelsToPop && listStack.Count > 1; j++)
                        {
                            listStack.Pop();
                        }
                        targetList = listStack.Count > 0 ? listStack.Peek() : currentList;
                    }
                    else
                    {
                        // Same level, use current list from stack
                        targetList = listStack.Count > 0 ? listStack.Peek() : currentList;
                    }
                    
                    // Create paragraph with inline formatting
                    var listPara = new Paragraph
                    {
                        Margin = new Thickness(0, 4, 0, 4)
                    };
                    
                    // Parse inline formatting in list item
                    foreach (var inline in ParseInlineMarkdown(listText))
                    {
                        listPara.Inlines.Add(inline);
                    }
                    
                    var listItem = new ListItem(listPara);
                    targetList.ListItems.Add(listItem);
                    
                    // Later items compare their indent with this item's level, not with the
                    // root's.
                    currentIndentLevel = indentLevel;
                }
                else
                {
                    // Regular paragraph - close any open list
                    if (currentList != null)
                    {
                        // The list is closed here without FlushOpenBlocks, so an open paragraph is
                        // left to continue.
                        while (listStack.Count > 0)
                        {
                            listStack.Pop();
                        }
                        document.Blocks.Add(currentList);
                        currentList = null;
                        currentIndentLevel = -1;
                    }

                    if (currentParagraph == null)
                    {
                        currentParagraph = new Paragraph
                        {
                            Margin = new Thickness(0, 0, 0, 12),
                            TextAlignment = TextAlignment.Left
                        };
                    }

                    // Add line break if continuing paragraph
                    if (currentParagraph.Inlines.Count > 0)
                    {
                        // Consecutive text lines are separated by a LineBreak instead of being
                        // joined with spaces.
                        currentParagraph.Inlines.Add(new LineBreak());
                    }

                    // Parse inline formatting
                    currentParagraph.Inlines.AddRange(ParseInlineMarkdown(line));
                }
            }

            // Add any remaining content
            if (currentParagraph != null && currentParagraph.Inlines.Count > 0)
            {
                // Closes whatever block is still open; at most one of these three can be open.
                document.Blocks.Add(currentParagraph);
            }
            if (currentList != null)
            {
                document.Blocks.Add(currentList);
            }
            if (tableLines != null)
            {
                document.Blocks.Add(BuildMarkdownTable(tableLines));
            }

            return document;
        }
        
        /// <summary>
        /// Counts leading spaces only, stopping at the first other character, and halves the count.
        /// For example, 0–1 spaces give level 0, 2–3 give level 1 and 5 give level 2. A leading tab
        /// counts as no indent.
        /// </summary>
        private static int GetIndentLevel(string line)
        {
            int indent = 0;
            foreach (char c in line)
            {
                if (c == ' ')
                    indent++;
                else
                    break;
            }
            return indent / 2; // 2 spaces per level
        }

        /// <summary>
        /// Emits plain text as Runs and marked spans as a Bold or Italic around one plain Run, so
        /// emphasis never nests. Pending text is emitted as soon as a '*' is reached, even when no
        /// closing marker follows.
        /// </summary>
        private static IEnumerable<Inline> ParseInlineMarkdown(string text)
        {
            var inlines = new List<Inline>();
            var currentIndex = 0;
            var currentText = new System.Text.StringBuilder();

            while (currentIndex < text.Length)
            {
                // Check for bold (**text**)
                if (currentIndex < text.Length - 1 && text[currentIndex] == '*' && text[currentIndex + 1] == '*')
                {
                    if (currentText.Length > 0)
                    {
                        inlines.Add(new Run(currentText.ToString()));
                        currentText.Clear();
                    }
                    
                    // Example: for "a **b** c" at index 2, endBold is 5, so "b" is bold and
                    // scanning resumes at 7. An unmatched "**" falls to the italic check, where
                    // the next '*' is adjacent, so the first '*' is kept as text.
                    int endBold = text.IndexOf("**", currentIndex + 2);
                    if (endBold > currentIndex + 2)
                    {
                        string boldText = text.Substring(currentIndex + 2, endBold - currentIndex - 2);
                        inlines.Add(new Bold(new Run(boldText)));
                        currentIndex = endBold + 2;
                        continue;
                    }
                }
                
                // Check for italic (*text*)
                if (text[currentIndex] == '*')
                {
                    if (currentText.Length > 0)
                    {
                        inlines.Add(new Run(currentText.ToString()));
                        currentText.Clear();
                    }
                    
                    // Example: "*x*" at index 0 gives endItalic 2, so "x" is italic and scanning
                    // resumes at 3. A '*' with no later '*' stays literal.
                    int endItalic = text.IndexOf('*', currentIndex + 1);
                    if (endItalic > currentIndex + 1)
                    {
                        string italicText = text.Substring(currentIndex + 1, endItalic - currentIndex - 1);
                        inlines.Add(new Italic(new Run(italicText)));
                        currentIndex = endItalic + 1;
                        continue;
                    }
                }
                
                currentText.Append(text[currentIndex]);
                currentIndex++;
            }

            if (currentText.Length > 0)
            {
                inlines.Add(new Run(currentText.ToString()));
            }

            return inlines;
        }
        
        /// <summary>
        /// Lines are joined with LineBreaks in one Paragraph and not parsed for inline markup. The
        /// left border marks the block.
        /// </summary>
        private static Block BuildCodeBlock(List<string> lines)
        {
            // Create a paragraph with monospace font and background
            var codeBlock = new Paragraph
            {
                FontFamily = new FontFamily("Consolas"),
                FontSize = 13,
                Margin = new Thickness(0, 4, 0, 12),
                Padding = new Thickness(12, 6, 12, 6),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(3, 0, 0, 0)
            };
            
            bool firstLine = true;
            foreach (string line in lines)
            {
                if (!firstLine)
                {
                    codeBlock.Inlines.Add(new LineBreak());
                }
                codeBlock.Inlines.Add(new Run(line));
                firstLine = false;
            }
            
            return codeBlock;
        }
        
        /// <summary>
        /// All rows go into one row group. The table draws only its top and left border and each
        /// cell only its right and bottom, so neighbouring cells share one line. Rows before the
        /// first separator row are bold; with no separator, every row is bold.
        /// </summary>
        private static Table BuildMarkdownTable(List<string> lines)
        {
            var table = new Table
            {
                Margin = new Thickness(0, 8, 0, 16),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1, 1, 0, 0),
                CellSpacing = 0
            };
            
            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);
            
            bool hasSeparator = false;
            
            foreach (string line in lines)
            {
                // Check if this is a separator row
                if (IsSeparatorRow(line))
                {
                    hasSeparator = true;
                    continue;
                }
                
                List<string> cells = ParseTableRow(line);
                if (cells.Count == 0) continue;
                
                // Add columns if needed
                while (table.Columns.Count < cells.Count)
                {
                    // Columns grow to fit the widest row, and shorter rows simply have fewer
                    // cells.
                    table.Columns.Add(new TableColumn());
                }
                
                // Rows before the separator are header rows
                bool isHeader = !hasSeparator;
                
                var tableRow = new TableRow();
                foreach (string cell in cells)
                {
                    var paragraph = new Paragraph
                    {
                        Margin = new Thickness(8, 4, 8, 4),
                        FontWeight = isHeader ? FontWeights.Bold : FontWeights.Normal
                    };
                    
                    foreach (var inline in ParseInlineMarkdown(cell.Trim()))
                    {
                        paragraph.Inlines.Add(inline);
                    }
                    
                    var tableCell = new TableCell(paragraph)
                    {
                        BorderBrush = Brushes.Gray,
                        BorderThickness = new Thickness(0, 0, 1, 1)
                    };
                    
                    tableRow.Cells.Add(tableCell);
                }
                
                rowGroup.Rows.Add(tableRow);
            }
            
            return table;
        }
        
        private static bool IsSeparatorRow(string line)
        {
            var cells = ParseTableRow(line);
            // A separator row should consist of dashes and colons
            if (cells.Count > 0)
            {
                // Example: "|---|:--:|" gives cells "---" and ":--:", which are both empty once
                // dashes, colons and spaces are removed. A row of blank cells also matches.
                return cells.All(c => c.Trim().Replace("-", "").Replace(":", "").Length == 0);
            }
            return false;
        }
        
        /// <summary>
        /// Example: "| a | b |" gives " a " and " b ", and BuildMarkdownTable trims the spaces.
        /// Only one outer pipe is stripped from each end, and every inner '|' splits a cell.
        /// </summary>
        private static List<string> ParseTableRow(string line)
        {
            // Split by | and remove empty parts at start/end
            string trimmed = line.Trim();
            if (!trimmed.StartsWith("|"))
                return new List<string>();
            
            trimmed = trimmed.Substring(1);
            if (trimmed.EndsWith("|"))
                trimmed = trimmed.Substring(0, trimmed.Length - 1);
            
            return trimmed.Split('|').ToList();
        }

        /// <summary>
        /// Resolves relativePath against the application's base directory and reads it as UTF-8. If
        /// the file is missing or any exception occurs, it returns markdown that starts with a '#'
        /// heading and carries the full path or the exception message.
        /// </summary>
        public static string LoadMarkdownFromFile(string relativePath)
        {
            try
            {
                string filePath = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    relativePath);
                
                if (File.Exists(filePath))
                {
                    return File.ReadAllText(filePath, System.Text.Encoding.UTF8);
                }
                return $"# ファイルが見つかりません\n\nパス: {filePath}";
            }
            catch (Exception ex)
            {
                return $"# エラー\n\nリリースノートの読み込みに失敗しました:\n{ex.Message}";
            }
        }
    }
}

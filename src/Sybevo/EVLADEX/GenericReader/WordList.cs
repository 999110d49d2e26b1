/*
 * Holds a word list as a ternary search tree decoded from a packed byte array, and returns every
 * stored word that starts with a given text, in character order. Each node keeps one character
 * whose high bit marks the end of a word. The less and greater links lead to other characters at
 * the same position, and the equal link leads to the next position. The constructor builds the
 * tree once, and getWords only reads it.
 */
using System;
using System.Collections;
using System.Text;

namespace Sybevo.EVLADEX.GenericReader
{
    /**
    * Word list kept as a ternary search tree, built from a packed byte
    * array, that gives the words starting with a given text.
    **/
    public class WordList
    {
        private TNode root;

        public WordList(sbyte[] b)
        {
            // A decoding failure, such as data ending early, is swallowed. root then holds the
            // part built so far, or stays null for empty data, and lookups return null or fewer
            // words.
            try
            {
                build(b, 0);
            }
            catch (Exception)
            {
            }
        }

        public string[] getWords(string startsWith)
        {
            // Input is lowercased, so the tree is searched with lowercase characters.
            startsWith = startsWith.ToLower();
            TNode start = getCurrent(startsWith);
            // null means the prefix is not in the tree. An empty prefix starts at the root and
            // yields all words.
            if (start == null)
            {
                return null;
            }
            ArrayList found = new ArrayList();
            traverse(start, found, new StringBuilder(startsWith));
            string[] words = new string[found.Count];
            found.CopyTo(words);
            found.Clear();
            return words;
        }

        private TNode getCurrent(string startsWith)
        {
            // For each character, the search follows less and greater links until it meets that
            // character, then steps to its equal child. Example: in the tree for cat, the prefix
            // ca ends on the t node.
            TNode node = root;
            for (int i = 0; i < startsWith.Length; i++)
            {
                char ch = startsWith[i];
                while (node != null)
                {
                    if (ch == node.getChar())
                    {
                        node = node.equal;
                        break;
                    }
                    if (ch < node.getChar())
                    {
                        node = node.less;
                    }
                    else
                    {
                        node = node.greater;
                    }
                }
            }
            return node;
        }

        private void traverse(TNode node, ArrayList words, StringBuilder prefix)
        {
            if (node == null)
            {
                return;
            }
            // In-order walk: smaller characters first, then this character with its continuations,
            // then larger ones. prefix grows and shrinks like a stack, so each word is copied out
            // whole.
            traverse(node.less, words, prefix);
            prefix.Append(node.getChar());
            if (node.isWord())
            {
                words.Add(prefix.ToString());
            }
            traverse(node.equal, words, prefix);
            prefix.Remove(prefix.Length - 1, 1);
            traverse(node.greater, words, prefix);
        }

        /// <summary>
        /// Pre-order decoding. The first byte is the root character. After each node comes a flag
        /// byte whose bits 4, 2 and 1 say whether it has a less, an equal and a greater child, and
        /// each child's character is read when the walk first enters it. Example: the bytes c, 2,
        /// a, 2, t with the word bit, 0 build the single word cat.
        /// </summary>
        private void build(sbyte[] data, int pos)
        {
            root = new TNode((char)data[pos++]);
            TNode current = root;
            bool goingUp = false;
            while (current != null)
            {
                if (!goingUp)
                {
                    sbyte flags = data[pos++];
                    // A byte outside 0 to 7 cannot be flags. It means that all three children
                    // exist and that the byte is already the less child's character; that child's
                    // own flags follow next.
                    if (flags >= 8 || flags < 0)
                    {
                        current.equal = new TNode(current);
                        current.greater = new TNode(current);
                        current.less = new TNode(current, (char)flags);
                        current = current.less;
                        continue;
                    }
                    if ((flags & 4) != 0)
                    {
                        current.less = new TNode(current);
                    }
                    if ((flags & 2) != 0)
                    {
                        current.equal = new TNode(current);
                    }
                    if ((flags & 1) != 0)
                    {
                        current.greater = new TNode(current);
                    }
                }
                // Children are visited in the order less, equal, greater, and a child with no
                // character yet is entered and given the next byte. When no such child is left,
                // the walk returns to the parent without reading its flags again, and it ends on
                // leaving the root.
                if (current.less != null && !current.less.isFilled())
                {
                    goingUp = false;
                    current = current.less;
                    current.splitchar = (char)data[pos++];
                }
                else if (current.equal != null && !current.equal.isFilled())
                {
                    goingUp = false;
                    current = current.equal;
                    current.splitchar = (char)data[pos++];
                }
                else if (current.greater != null && !current.greater.isFilled())
                {
                    goingUp = false;
                    current = current.greater;
                    current.splitchar = (char)data[pos++];
                }
                else
                {
                    current = current.parent;
                    goingUp = true;
                }
            }
        }

        public class TNode
        {
            public char splitchar;
            public TNode less, greater, equal, parent;

            public TNode(char c)
            {
                splitchar = c;
            }

            public TNode(TNode p, char c)
            {
                splitchar = c;
                parent = p;
            }

            public TNode(TNode p)
            {
                parent = p;
            }

            /// <summary>
            /// A node counts as filled once it has a nonzero character, so 0 cannot be stored as a
            /// node character.
            /// </summary>
            public bool isFilled()
            {
                return splitchar != '\0';
            }

            public bool isWord()
            {
                return (splitchar & 128) != 0;
            }

            /// <summary>
            /// Drops the word-end bit before the character is compared or output.
            /// </summary>
            public char getChar()
            {
                if ((splitchar & 128) != 0)
                {
                    return (char)(splitchar & 127);
                }
                return splitchar;
            }
        }
    }
}

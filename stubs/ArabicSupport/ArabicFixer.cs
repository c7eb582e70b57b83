// Stand-in for the ArabicSupport plug-in: puts right-to-left text into display order for a text
// field that only lays text out left to right. Letter shaping (joined Arabic letter forms) is not done.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        private enum Direction { Neutral, Left, Right }

        /// <summary>
        /// Returns the text in the order a left-to-right field must show it, line by line. A line whose
        /// first letter is right-to-left reads as a right-to-left line (its runs in reverse order);
        /// otherwise only its right-to-left runs are turned around. Digit and Latin runs keep their order.
        /// </summary>
        public static string Fix(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                bool carriageReturn = line.EndsWith("\r");
                if (carriageReturn)
                {
                    line = line.Substring(0, line.Length - 1);
                }
                lines[i] = FixLine(line) + (carriageReturn ? "\r" : string.Empty);
            }
            return string.Join("\n", lines);
        }

        private static string FixLine(string line)
        {
            // A character with its combining marks (and a surrogate pair) moves as one piece.
            List<string> pieces = new List<string>();
            List<Direction> directions = new List<Direction>();
            TextElementEnumerator elements = StringInfo.GetTextElementEnumerator(line);
            while (elements.MoveNext())
            {
                string piece = elements.GetTextElement();
                pieces.Add(piece);
                directions.Add(DirectionOf(piece, char.ConvertToUtf32(piece, 0)));
            }

            Direction paragraph = Direction.Left;
            foreach (Direction direction in directions)
            {
                if (direction != Direction.Neutral)
                {
                    paragraph = direction;
                    break;
                }
            }

            // Spaces and punctuation take the direction shared by both sides, else the line's.
            for (int i = 0; i < directions.Count; i++)
            {
                if (directions[i] != Direction.Neutral)
                {
                    continue;
                }
                int end = i;
                while (end < directions.Count && directions[end] == Direction.Neutral)
                {
                    end++;
                }
                Direction before = i > 0 ? directions[i - 1] : paragraph;
                Direction after = end < directions.Count ? directions[end] : paragraph;
                Direction resolved = before == after ? before : paragraph;
                for (int j = i; j < end; j++)
                {
                    directions[j] = resolved;
                }
                i = end - 1;
            }

            if (paragraph == Direction.Right)
            {
                // Reversing the whole line puts the runs in reading order; left-to-right runs are then
                // turned back.
                pieces.Reverse();
                directions.Reverse();
                ReverseRuns(pieces, directions, Direction.Left);
            }
            else
            {
                ReverseRuns(pieces, directions, Direction.Right);
            }

            StringBuilder result = new StringBuilder(line.Length);
            for (int i = 0; i < pieces.Count; i++)
            {
                result.Append(directions[i] == Direction.Right ? Mirror(pieces[i]) : pieces[i]);
            }
            return result.ToString();
        }

        private static void ReverseRuns(List<string> pieces, List<Direction> directions, Direction runDirection)
        {
            int i = 0;
            while (i < pieces.Count)
            {
                if (directions[i] != runDirection)
                {
                    i++;
                    continue;
                }
                int end = i;
                while (end < pieces.Count && directions[end] == runDirection)
                {
                    end++;
                }
                pieces.Reverse(i, end - i);
                i = end;
            }
        }

        private static Direction DirectionOf(string piece, int codePoint)
        {
            bool rightToLeftBlock = (codePoint >= 0x0590 && codePoint <= 0x08FF)
                || (codePoint >= 0xFB1D && codePoint <= 0xFDFF)
                || (codePoint >= 0xFE70 && codePoint <= 0xFEFF);
            if (char.IsDigit(piece, 0))
            {
                return Direction.Left;
            }
            if (rightToLeftBlock && char.IsLetter(piece, 0))
            {
                return Direction.Right;
            }
            if (char.IsLetter(piece, 0))
            {
                return Direction.Left;
            }
            return Direction.Neutral;
        }

        private static string Mirror(string piece)
        {
            switch (piece)
            {
                case "(": return ")";
                case ")": return "(";
                case "[": return "]";
                case "]": return "[";
                case "{": return "}";
                case "}": return "{";
                case "<": return ">";
                case ">": return "<";
                default: return piece;
            }
        }
    }
}

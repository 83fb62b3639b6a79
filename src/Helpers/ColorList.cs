using System;
using System.Collections.Generic;
using System.Windows.Media;
using Wintellect.PowerCollections;

namespace DeviceHighDriverLib.Helpers
{
    /// <summary>
    /// Hands out distinct colours for the methodics of a task. Each entry is a background (Key)
    /// with its foreground, reagents background and samples background (Value).
    /// </summary>
    public class ColorList
    {
        // Background colours in the order they are handed out.
        private static readonly Color[] Palette =
        {
            Colors.DodgerBlue, Colors.OrangeRed, Colors.ForestGreen, Colors.Gold,
            Colors.MediumOrchid, Colors.Turquoise, Colors.Chocolate, Colors.HotPink,
            Colors.YellowGreen, Colors.SlateBlue, Colors.DarkOrange, Colors.Teal,
        };

        private readonly KeyValuePair<Brush, Triple<Brush, Brush, Brush>>[] entries;
        private readonly bool[] used;
        private int overflow;

        /// <summary>
        /// Creates the list with all colours free.
        /// </summary>
        public ColorList()
        {
            entries = new KeyValuePair<Brush, Triple<Brush, Brush, Brush>>[Palette.Length];
            for (int i = 0; i < Palette.Length; i++)
            {
                entries[i] = CreateEntry(Palette[i]);
            }
            used = new bool[Palette.Length];
        }

        /// <summary>
        /// Returns the first free entry and marks it used; when all are used, returns the entries
        /// again in turn.
        /// </summary>
        public KeyValuePair<Brush, Triple<Brush, Brush, Brush>> GetNextBackground()
        {
            int index = Array.IndexOf(used, false);
            if (index < 0)
            {
                index = overflow;
                overflow = (overflow + 1) % entries.Length;
            }
            used[index] = true;
            return entries[index];
        }

        /// <summary>
        /// Marks the entry of the colour of <paramref name="background"/> as used and returns it;
        /// for a colour not in the palette returns an entry built from that colour.
        /// </summary>
        public KeyValuePair<Brush, Triple<Brush, Brush, Brush>> ReserveBackground(Brush background)
        {
            int index = IndexOf(background);
            if (index >= 0)
            {
                used[index] = true;
                return entries[index];
            }

            var solid = background as SolidColorBrush;
            if (solid != null)
            {
                return CreateEntry(solid.Color);
            }
            return new KeyValuePair<Brush, Triple<Brush, Brush, Brush>>(
                background, new Triple<Brush, Brush, Brush>(Brushes.Black, background, background));
        }

        /// <summary>
        /// Frees the entry of the colour of <paramref name="background"/>, if it is in the palette.
        /// </summary>
        public void FreeBackground(Brush background)
        {
            int index = IndexOf(background);
            if (index >= 0)
            {
                used[index] = false;
            }
        }

        /// <summary>
        /// Frees all entries, so the next one handed out is the first colour again.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < used.Length; i++)
            {
                used[i] = false;
            }
            overflow = 0;
        }

        // Compares colours, not brush instances: callers pass new brushes of stored colours.
        private static int IndexOf(Brush background)
        {
            var solid = background as SolidColorBrush;
            if (solid != null)
            {
                Color color = solid.Color;
                for (int i = 0; i < Palette.Length; i++)
                {
                    Color other = Palette[i];
                    if (other.A == color.A && other.R == color.R && other.G == color.G && other.B == color.B)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static KeyValuePair<Brush, Triple<Brush, Brush, Brush>> CreateEntry(Color color)
        {
            // Black text on light backgrounds, white text on dark ones.
            double brightness = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            Brush foreground = brightness > 140 ? Brushes.Black : Brushes.White;
            return new KeyValuePair<Brush, Triple<Brush, Brush, Brush>>(
                CreateBrush(color),
                new Triple<Brush, Brush, Brush>(foreground, CreateBrush(Lighten(color, 0.5)), CreateBrush(Lighten(color, 0.75))));
        }

        // Moves the colour towards white by the given share (0 keeps it, 1 gives white).
        private static Color Lighten(Color color, double share)
        {
            return Color.FromArgb(
                color.A,
                (byte)(color.R + (255 - color.R) * share),
                (byte)(color.G + (255 - color.G) * share),
                (byte)(color.B + (255 - color.B) * share));
        }

        private static Brush CreateBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}

/*
 * Holds one editable color around a single SolidColorBrush and exposes it as bytes, 0–1 fractions,
 * hue/saturation/brightness and percentage-scaled values for binding. Every setter builds a whole
 * new color from the current components plus the one changed value and writes it through MColor.
 * MColor updates the brush only on a real change, then raises ColorChanged and property
 * notifications. A static IsTicked flag, shared by all entries, snaps byte-set channels to a
 * coarse grid, and each entry re-applies its own color when that flag changes.
 */
using ArcTraxEditor.Common.ModelBase;
using System;
using System.Windows.Media;

namespace ArcTraxEditor.Impl.Models.ColorEdit
{
    internal class ColorEditEntry : CustomBindableBase
    {
        public string ResourceKey { get; }

        public string EntryName { get; }

        public event Action<ColorEditEntry> ColorChanged;

        SolidColorBrush brush;

        public SolidColorBrush Brush => brush;

        public Color PreviewHilightColor { get; set; }

        static public PBoolean IsTicked { get; } = new PBoolean(false);

        public Color MColor
        {
            get => brush.Color;
            set
            {
                // Writing back the color already held raises no ColorChanged and no notifications.
                if (brush.Color != value)
                {
                    brush.Color = value;
                    FireColorChanged();
                }
            }
        }

        public void FireColorChanged()
        {
            ColorChanged?.Invoke(this);

            // Only the four percentage RGBA property names are raised here.
            Notify("sAlpha");
            Notify("sRed");
            Notify("sGreen");
            Notify("sBlue");
        }

        public byte GetTicked(byte b)
        {
            // Snaps a channel to nine levels, k*255/8 for k = 0..8, truncated to a byte; e.g. 100
            // gives 100*8/255 = 3.137, which rounds to 3, then 3*255/8 = 95.625, stored as 95,
            // while 255 stays 255.
            return (byte)(Math.Round(b * 8.0 / 255) * 255 / 8);
        }

        public void SetColorD(double a, double r, double g, double b)
        {
            // Unlike SetColor, this path and SetColorAhsvD write their result without snapping,
            // even when IsTicked is on.
            MColor = ColorHelper.ColorFromArgbD(a, r, g, b);
        }

        public void SetColorAhsvD(double a, double h, double s, double v)
        {
            MColor = ColorHelper.ColorFormAhsvD(a, h, s, v);
        }

        public void SetColor(byte a, byte r, byte g, byte b)
        {
            // With ticking on, all four channels are snapped, not only the one being changed, so
            // setting one channel can also move the others onto the grid.
            if (IsTicked.Value)
            {
                a = GetTicked(a);
                r = GetTicked(r);
                g = GetTicked(g);
                b = GetTicked(b);
            }

            MColor = Color.FromArgb(a, r, g, b);
        }

        public byte bAlpha
        {
            get => MColor.A;
            // Each byte setter reads the other three channels from the current color, so only the
            // named channel changes before any snapping.
            set => SetColor(value, bRed, bGreen, bBlue);
        }

        public byte bRed
        {
            get => MColor.R;
            set => SetColor(bAlpha, value, bGreen, bBlue);
        }

        public byte bGreen
        {
            get => MColor.G;
            set => SetColor(bAlpha, bRed, value, bBlue);
        }

        public byte bBlue
        {
            get => MColor.B;
            set => SetColor(bAlpha, bRed, bGreen, value);
        }

        public double Alpha
        {
            get => MColor.A / 255.0;
            set => SetColorD(value, Red, Green, Blue);
        }

        public double Red
        {
            get => MColor.R / 255.0;
            set => SetColorD(Alpha, value, Green, Blue);
        }

        public double Green
        {
            get => MColor.G / 255.0;
            set => SetColorD(Alpha, Red, value, Blue);
        }

        public double Blue
        {
            get => MColor.B / 255.0;
            set => SetColorD(Alpha, Red, Green, value);
        }

        public double Hue
        {
            get => ColorHelper.GetHueD(MColor);
            // The new color keeps the current saturation and brightness, recomputed from MColor at
            // this moment.
            set => SetColorAhsvD(Alpha, value, Saturation, Brightness);
        }

        public double Saturation
        {
            get => ColorHelper.GetSaturationD(MColor);
            set => SetColorAhsvD(Alpha, Hue, value, Brightness);
        }

        public double Brightness
        {
            get => ColorHelper.GetBrightnessD(MColor);
            set => SetColorAhsvD(Alpha, Hue, Saturation, value);
        }

        public double sAlpha
        {
            // Percent view of the 0–1 fraction; e.g. alpha byte 128 reads as 128/255*100 ≈ 50.2.
            get => Alpha * 100;
            set => Alpha = value * 0.01;
        }

        public double sRed
        {
            get => Red * 100;
            set => Red = value * 0.01;
        }

        public double sGreen
        {
            get => Green * 100;
            set => Green = value * 0.01;
        }

        public double sBlue
        {
            get => Blue * 100;
            set => Blue = value * 0.01;
        }

        public double sHue
        {
            get => Hue * 100;
            set => Hue = value * 0.01;
        }

        public double sSaturation
        {
            get => Saturation * 100;
            set => Saturation = value * 0.01;
        }

        public double sBrightness
        {
            get => Brightness * 100;
            set => Brightness = value * 0.01;
        }

        public ColorEditEntry(string key, string entryName, Color color)
        {
            ResourceKey = key;
            EntryName = entryName;

            brush = new SolidColorBrush(color);

            // Every entry subscribes to the one static flag, so toggling it re-applies the color
            // of each constructed entry.
            IsTicked.ValueChanged += IsTicked_ValueChanged;
        }

        private void IsTicked_ValueChanged()
        {
            // Re-setting the current channels applies snapping when the flag is on; when it is
            // off, the same values pass through and MColor sees no change.
            SetColor(bAlpha, bRed, bGreen, bBlue);
        }
    }
}

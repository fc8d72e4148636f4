/*
 * Turns any bound value into a close-button label, choosing between a glyph from a symbol font and
 * fallback characters. On first use it builds the font path from the fonts folder and the
 * registry. It then checks whether that file maps one code point and caches the answer in a static
 * flag shared by all instances. The bound value and parameter are ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using System.IO;

namespace InkToolbars.View.InkToolbar.Components
{
    public class XButtonLabelConverter : IValueConverter
    {
        const string DEFAULT_SEGUISYM_FILENAME = "seguisym.ttf";
        const string DEFAULT_FONTPATH = @"C:\WINDOWS\Fonts";
        /// <summary>
        /// Shared by all instances. Null means "not yet known": a missing font file gives false,
        /// while a font file that cannot be read leaves null so it is probed again on the next Convert.
        /// </summary>
        private static bool? SegoeUISymbolFound = null;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The answer is cached once the font file is found missing or probed successfully, which
            // keeps disk reads out of binding updates.
            if (!SegoeUISymbolFound.HasValue)
            {
                string segoePath = GetSegoeUISymbolPath();
                // A missing file settles the flag as false straight away.
                if (File.Exists(segoePath))
                {
                    try
                    {
                        // Any failure while loading the font or its map is swallowed and leaves
                        // the flag null.
                        GlyphTypeface glyphFont = new GlyphTypeface(new System.Uri(segoePath));
                        IDictionary<int, ushort> chars = glyphFont.CharacterToGlyphMap;
                        // The flag becomes true only when the font's character map has an entry
                        // for the code point returned below.
                        SegoeUISymbolFound = chars.ContainsKey(0xE0A4);
                    }
                    catch (Exception) { };
                }
                else
                {
                    SegoeUISymbolFound = false;
                }
            }

            // There are three outcomes: the font glyph when it is mapped, a symbol character when
            // the file is absent or lacks it, and a third string while probing keeps failing.
            if (SegoeUISymbolFound == true)
            {
                return "\uE0A4";
            }
            else if (SegoeUISymbolFound == false)
            {
                return "✖";
            }
            else
            {
                return "Ñ";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported; null is returned for any input.
            return null;
        }

        public string GetSegoeUISymbolPath()
        {
            string segoeUISymbolPath;
            try
            {
                // If looking up the fonts folder throws, the fixed default folder is used.
                segoeUISymbolPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            }
            catch (Exception)
            {
                segoeUISymbolPath = DEFAULT_FONTPATH;
            }

            string segoeUISymbolsFile;
            try
            {
                // If the Fonts subkey is missing, OpenSubKey returns null and GetValue throws. The
                // catch then falls back to the default file name, as does a value that is missing
                // or not a string.
                using (Microsoft.Win32.RegistryKey basekey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))

                using (Microsoft.Win32.RegistryKey key = basekey.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Fonts"))
                {
                
                object val = key.GetValue("Segoe UI Symbol (TrueType)");
                if (val != null && val is string)
                {
                    segoeUISymbolsFile = (string)val;
                }
                else
                {
                    segoeUISymbolsFile = DEFAULT_SEGUISYM_FILENAME;
                }
                }
               
            }
            catch (Exception) 
            {
                segoeUISymbolsFile = DEFAULT_SEGUISYM_FILENAME;
            }
            // The folder and file name are joined with the platform's directory separator.
            return segoeUISymbolPath + Path.DirectorySeparatorChar + segoeUISymbolsFile;
        }

    }
}

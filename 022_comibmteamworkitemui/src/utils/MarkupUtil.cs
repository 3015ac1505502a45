/*
 * Builds inline CSS declaration strings for fonts and turns colors into HTML color text. Every
 * getFont overload starts with a leading space, then font-family and a font-size in points, and
 * then appends weight and style declarations as its parameters allow. getDefaultFont passes Tahoma
 * at height 8 with style 0. FontData holds the same defaults as plain strings for callers that
 * want fields rather than CSS text.
 */
using System.Drawing;

namespace com.ibm.team.workitem.ui.utils {
    public class MarkupUtil {
        private static string fontName = "Tahoma";
        private static int height = 8; 
        private static int BOLD = 1;
        private static int ITALIC = 2;
        
        public static string getDefaultFont() {
            return MarkupUtil.getFont(MarkupUtil.fontName, MarkupUtil.height, 0, false);
        }
        
        /// <summary>
        /// ColorTranslator.ToHtml gives #RRGGBB for most colors but a name for named colors, and
        /// the alpha channel is not included.
        /// </summary>
        public static string toCSS(Color color) {
            return ColorTranslator.ToHtml(color);
        }

        public static string getFont(string name, int height, int style) {
            return getFont(name, height, style, false);
        } 
                
        /// <summary>
        /// Style is a bit mask where 1 adds bold and 2 adds italic, and other bits are ignored. For
        /// name Tahoma, height 8 and style 3 the result is " font-family: Tahoma; font-size: 8pt;
        /// font-weight: bold; font-style: italic;". When bold is off and skipNormalWeight is true,
        /// no weight declaration is written, so any inherited weight stays in force.
        /// </summary>
        public static string getFont(string name, int height, int style, bool skipNormalWeight) {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
                        
            b.Append(" font-family: ").Append(name).Append(';');
            
            string en = "pt";
            // Height is written as whole points with no range check, so zero or negative values
            // pass through unchanged.
            b.Append(" font-size: ").Append(height).Append(en).Append(';');
            
            if ((style & BOLD) != 0) {
                b.Append(" font-weight: bold;");
            } else if (!skipNormalWeight) {
                b.Append(" font-weight: normal;");
            }
            
            if ((style & ITALIC) != 0) {
                b.Append(" font-style: italic;");
            }

            return b.ToString();
        }
    
        public static string getFont(string name, int height) {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
      
            b.Append(" font-family: ").Append(name).Append(';');
      
            string en = "pt";
            b.Append(" font-size: ").Append(height).Append(en).Append(';');
      
            return b.ToString();
        }
    
        /// <summary>
        /// Style text is the lowercased enum name, so Italic yields font-style: italic, and no
        /// weight declaration is added.
        /// </summary>
        public static string getFont(string name, int height, System.Windows.FontStyle fontStyle) {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
      
            b.Append(" font-family: ").Append(name).Append(';');
      
            string en = "pt";
            b.Append(" font-size: ").Append(height).Append(en).Append(';');
      
            b.Append(" font-style: " + fontStyle.ToString().ToLower() + ";");
      
            return b.ToString();  
        }

      public static string getFont(string name, int height, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight)
      {
          System.Text.StringBuilder b = new System.Text.StringBuilder();

          b.Append(" font-family: ").Append(name).Append(';');

          string en = "pt";
          b.Append(" font-size: ").Append(height).Append(en).Append(';');

          // Weight is written before style, each as its lowercased name, so Bold with Italic gives
          // font-weight: bold; font-style: italic;.
          b.Append(" font-weight: " + fontWeight.ToString().ToLower() + ";");
          b.Append(" font-style: " + fontStyle.ToString().ToLower() + ";");

          return b.ToString();
      }
                
    }

    class FontData {
        private string fontName = "Tahoma";
        private int height = 8;
        private string fontWeight = "normal";
        private string fontStyle = "normal";    
        
        public string FontName {
            get {
                return this.fontName;
            }
            set {
                this.fontName = value;
            }
        }
        
        public int Height {
            get {
                return this.height;
            }
            set {
                this.height = value;
            }
        }
        
        public string FontWeight {
            get {
                return this.fontWeight;
            }
            set {
                this.fontWeight = value;
            }
        }
        
        public string FontStyle {
            get {
                return this.fontStyle;
            }
            set {
                this.fontStyle = value;
            }
        }
        
       
        /// <summary>
        /// Returns a new instance on each call, so a caller can change it without affecting other
        /// callers.
        /// </summary>
        public static FontData GetDefaultFont() {
            return new FontData();
        }
    }
}

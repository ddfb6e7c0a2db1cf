using System.Collections.Generic;
using System.Text;

namespace Torderel.Privomex.Custom.CuteBase {
    public class CsvParser {

        public string Separators { get; set; }
        public string Quotes { get; set; }

        public CsvParser() : this(";", "\"'") {
        }

        /// <summary>
        /// CsvParser.
        /// </summary>
        /// <param name="separators">the characters are possible separators</param>
        /// <param name="quotes">the characters are possible quotes</param>
        public CsvParser(string separators, string quotes) {
            Separators = separators;
            Quotes = quotes;
        }

        /// <summary>
        /// Everything between separators will count as one column.
        /// When a quote is set on the beginning of a column all characters between the following quote are taken
        /// until the next separator appears.
        /// If the line terminates but no following quote appears the rest of the line will be taken as value.
        /// </summary>
        public List<string> SplitLine(string line) {
			List<string> lColumns = new List<string>() ;
			int iCharIndex = 0 ;
			while( iCharIndex < line.Length ){
				string sCurrColumn = getNextColumn(ref iCharIndex, line) ;
				lColumns.Add(sCurrColumn) ;
			}
			// a separator that ends the line opens one more, empty column
			if( line.Length > 0 && StringUtil.IsCharInString(line[line.Length - 1], Separators) ) {
				lColumns.Add("") ;
			}
			
			return lColumns ;
		}
		
		/// <summary>
		/// get next column from line and answer that it
		/// corrects iCharIndex to point right beyond the next separator character
		/// </summary>
		private string getNextColumn( ref int iCharIndex, string line) {
			bool bInQuotes = false;
			char chQuote = '\0';
			StringBuilder sb = new StringBuilder() ;

			while (true) {
				if( iCharIndex >= line.Length ) {
					return sb.ToString();
				}
				char ch = line[iCharIndex++];
				if (!bInQuotes && StringUtil.IsCharInString(ch, Separators)) {
					return sb.ToString();
				}
				// only a quote that begins the column (after blanks) opens it, and only the same quote closes it
				if (bInQuotes ? ch == chQuote : sb.ToString().Trim().Length == 0 && StringUtil.IsCharInString(ch, Quotes)) {
					if (bInQuotes) {
						while (iCharIndex < line.Length) {
							ch = line[iCharIndex++] ;
							if (StringUtil.IsCharInString(ch, Separators)) {
								break;
							}
						}
                        return sb.ToString();
					}
					sb.Length = 0;
					bInQuotes = true;
					chQuote = ch;
					continue;
                }
                sb.Append(ch);
            }
        }
    }
}

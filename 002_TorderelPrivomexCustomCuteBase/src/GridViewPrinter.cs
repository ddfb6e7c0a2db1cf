/*
 * Prints the columns and rows of a DataGridView in landscape through a PrintDocument, with a
 * caption, a shaded header row, alternating row shading and a page footer. StartPrintJob resets
 * the counters, stores the grid and caption, and calls Print, which raises myPrintPageEventHandler
 * once per page. printedRows carries the next row to print from one page to the next. The handler
 * keeps asking for pages until printedPages reaches totalPages.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Torderel.Privomex.Custom.CuteBase
{
	/// <summary>
    /// Print a DataGridView. Summary description.
	/// </summary>
	public class GridViewPrinter
	{

        private PrintDocument _pd;
        private System.Windows.Forms.DataGridView _grid;
        private string _caption = "";

        /// <summary>
        /// Index of the next grid row to print; it advances as rows are drawn and carries over
        /// between pages.
        /// </summary>
        private int printedRows;
        private int printedPages;
        private int totalPages;
        
        // Hier können die Zeilen und Seite bestimmt werden
        private int linesPerPage = 0;

    

        /// <summary>
        /// Drawing resources shared by all instances.
        /// </summary>
        private static Pen penBlack = new System.Drawing.Pen(Color.Black);
        private static Brush brushBlack = new SolidBrush(Color.Black);
    
        private static Brush brushWhite = new SolidBrush(Color.White);
        private static Brush brushLightGray = new SolidBrush(Color.LightGray);
     
        private static Font printFont = new Font("Arial", 10);
        private static Font printFontBold = new Font("Arial", 10, FontStyle.Bold);


        // Flag, das anzeigt, ob gerade etwas an den Drucker geschickt wird und noch nicht erledigt wurde
        private bool isPrinting = false;


        #region Constructor

        public GridViewPrinter()
        {
            _pd = new System.Drawing.Printing.PrintDocument();
            _pd.DefaultPageSettings.Landscape = true; // Querformat
            _pd.DocumentName = _caption;
            _pd.PrintPage += new PrintPageEventHandler(this.myPrintPageEventHandler);
        }


        
        #endregion

      

        #region PrintPage Events

        private void myPrintPageEventHandler(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;

            // Calculate the number of lines per page.
            var lineDistance = (float)Math.Ceiling(printFont.GetHeight(g));
            // Number of lines that fit between the margins. Example: a margin height of 650 and a
            // font height rounded up to 16 give floor(40.6) = 40.
            int linesFit = (int)Math.Floor(e.MarginBounds.Height/lineDistance);

            // Six lines go to the header row and the space above and below, so 40 lines leave 34
            // data rows, which is also how many rows the loop below fits. With 100 rows,
            // totalPages = (100 + 33) / 34 = 3. The new-row placeholder is not printed.
            linesPerPage = linesFit - 6; // Die Freiräume oben und unten
            int rowCount = _grid.NewRowIndex < 0 ? _grid.Rows.Count : _grid.NewRowIndex;
            totalPages = Math.Max(1, (rowCount + linesPerPage - 1) / linesPerPage);
            // printedPages counts handler calls, so the footer's page number is the count of
            // PrintPage events so far in this job.
            if (totalPages == -1) printedPages = 1; else printedPages++;



            //////////////
            ////  1  ////
            //////////////
            int counterRow = 0; // Zeilenzähler
            // Usable width; every horizontal position below starts at x = 0, not at
            // MarginBounds.Left.
            int pageWidth = e.MarginBounds.Width; // Breite der Seite
            

            // 1A: Header generieren

            var Headerheight = (float)Math.Ceiling(printFontBold.GetHeight(g));
            // Mono's libgdiplus places text in points, unconverted from the page unit Display, so on its
            // PostScript page the text lands outside its cell (and its cell's clip); in points scaled to
            // 1/100 inch, cells and text meet. Mono keeps one Graphics for all pages, hence Save/Restore.
            var state = g.Save();
            if (Type.GetType("Mono.Runtime") != null) { g.PageUnit = GraphicsUnit.Point; g.ScaleTransform(0.72f, 0.72f); }
            // The caption is drawn at (0, 0), above the top margin.
            Rectangle rectHeader = new Rectangle(0, 0, pageWidth, (int)Headerheight); // keine Randbündigkeit
            g.DrawString(_caption, printFont, brushBlack, rectHeader);


            // 1B:  DataGridViewTopRow Header generieren

            var lineheight = lineDistance;

            Brush brushRow = brushLightGray;
            // The header row sits two lines below the top margin.
            int y = (e.MarginBounds.Top + 2*(int)lineheight);
            int prev_xpos = 0; // vorige Spaltenposition
            for (int count = 0; count < _grid.Columns.Count; count++)
            {
                // Each grid column is scaled by the ratio of page width to grid width, in integer
                // arithmetic. Example: page width 1000, grid width 800 and a column of 200 give
                // 250.
                var width = pageWidth * _grid.Columns[count].Width / _grid.Width;
                // prüfen, ob irgendwo im ColumnSizeMode des CustomDatagridcontrolls (HTMLView) eine Breite von "Fill" angegeben wurde. Wenn ja, kommt ein Fehler. Die Datagridcontrols im HTMLView sind ohne Fill angelegt und funktionieren hier ohne Probleme


                Rectangle rectFill = new Rectangle(prev_xpos, y, width, (int)lineheight);
                g.FillRectangle(brushRow, rectFill);
                g.DrawRectangle(penBlack, rectFill);

                string cellText = _grid.Columns[count].HeaderText ?? "";
                g.DrawString(cellText, printFontBold, brushBlack, rectFill);
                prev_xpos += width; // Final position is calculated
            }

            // Generate Rows
            counterRow = 0; // Counter resetten
            // Data rows start one line below the header, because y is advanced before each row is
            // drawn.
            y = e.MarginBounds.Top + 3 * (int)lineheight;
            for (int row = printedRows; row < rowCount; row++)
            {
                y += (int)lineheight; // Begin at Checktheight+1
                // Stops three lines above the bottom margin to leave room for the footer; the
                // remaining rows go to the next page.
                if (y > e.MarginBounds.Bottom - 3 * lineheight) break; // check erasing in print preview - was 5 Liner since there are 3 empty in a letter
                prev_xpos = 0;

                // printedRows equals row here, since both start at the same value and advance
                // together.
                DataGridViewRow grow = _grid.Rows[printedRows];

                // counterRow restarts at 0 on every page, so the first row of each page is white.
                if (counterRow++ % 2 == 0) brushRow = brushWhite; else brushRow = brushLightGray;

                for (int count = 0; count < _grid.Columns.Count; count++)
                {
                    var width = pageWidth * _grid.Columns[count].Width / _grid.Width;
                    // HINWEIS: Die Widths bei GridControls liegen als Prozent vor (z. B. 12,00%). Das scheint auch für DataGridViews zu kommen. Dann frisst bei Printouts der Phase die gesamte Seite ab, weil
                    // die Printbreite daraufhin zu groß ist. Deshalb die genaue Breite berechnen. Das löst das Problem.

                    Rectangle rectFill = new Rectangle(prev_xpos, y, width, (int)lineheight);
                    g.FillRectangle(brushRow, rectFill);
                    g.DrawRectangle(penBlack, rectFill);

                    // Concatenation turns a null value into the empty string and any other value
                    // into its ToString text.
                    string cellText = "" + grow.Cells[count].Value;
                    g.DrawString(cellText, printFont, brushBlack, rectFill);
                    prev_xpos += width;
                }
              
                printedRows++;
            }


            // Page footer

            y = e.MarginBounds.Bottom - (int)lineheight;
            Rectangle rectFoot = new Rectangle(0, y, pageWidth, (int)lineheight); 
            // Footer "Seite n / total" sits one line above the bottom margin; HasMorePages then
            // follows this page count, not whether rows remain.
            string footerText = "Seite " + printedPages + " / "+ totalPages;
            g.DrawString(footerText, printFont, brushBlack, rectFoot );
            g.Restore(state);
            

            // More pages?
            e.HasMorePages = (printedPages < totalPages);

        }

        #endregion


        /// <summary>
        /// Starts the Print-process
        /// </summary>
        /// <param name="caption">Caption of the Printout (e.g. Greetings by Torderel</param>
        /// <param name="grid">Name of the DataGridView</param>
        public void StartPrintJob(string caption, System.Windows.Forms.DataGridView grid)
        {
            // set current printed row to the first row in the DataGrid
            this.printedRows = 0;
            // The counters are reset so one printer object can run more than one job; the first
            // page replaces the preset value of linesPerPage.
            this.printedPages = 0;
            this.totalPages = 0;
            this.linesPerPage = 7; // Vorbelegung der Zeilen je Seite

            // make the DataGrid available to the PrintPage event
            this._grid = grid;
            // The caption is read while each page is drawn, so it has to be set before Print.
            this._caption = caption;
            _pd.DocumentName = caption;

            // Start Printing
            _pd.Print();
        }
    }
}

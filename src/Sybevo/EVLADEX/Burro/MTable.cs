using System.Windows.Forms;

namespace Sybevo.EVLADEX.Burro {
/*
 * MTable
 **** Substituto para Table para usar no Mocha
 ******** Compativel com a interface de Table
 *   O CABECALHO EH A PRIMEIRA LINHA!
 * 
 * Atributos
 *   - n de linhas incluindo cabecalho
 *   - n de colunas
 *   - Cor do fundo
 *   - Definição da grade ( se usa ou nao, se sim, cor da linha )
 *   - Valores para header e cel - linha e coluna
 *   - Alinhamento de cada item
 *   - Seleção Sim ou nao e linha e coluna selecionada
 * 
 * Todas as celulas comecam com uma margem de 1 pixel para desenhar a borda
 * as coordenadas da tabela, sao sempre do topo esquerdo
 * 
 */

public class MTable {
	public const int HEADER_H_PADDING = 2;
	public const int CELL_H_PADDING = 2;
	public const int CELL_W_PADDING = 2;

	public const int HEADER_ROW = -1;
	public const int EXTRA_SPACE = -1;

	public const int SELECT_ENTIRE_ROW = -2;
	public const string CALLBACK = "!!!";
	
	/* cell margin */
	public const int rowMargin = 1;
	public const int columnMargin = 1;
	
	// at alignment
	protected const int NO_EXTRA_SPACE = -1;
	protected const int USE_DEFAULT_ALIGNMENT = -1;
	
  protected bool _hasHeader; // flag pra ver se fiz header
  protected sbyte rows;
  protected sbyte columns;
  protected int width;
  protected int headerHeight;
  protected int rowHeight;
  protected short[] columnWidth;
  protected sbyte extraSpaceIdx;
  protected MFont defaultFont;
  protected MFont headerFont;
  protected MFont selectionFont;      // font color when selected
  
  // header color
  protected int headerColor;
  
  // content background color
  protected int[] bodyColor;
  protected int selectionColor;

  // alignment
  protected int alignment;
  protected sbyte[] columnAlignment;
  
  // contents
  protected string[] headers;
  protected string[] values;

  // grid
  protected bool _useGrid;
  protected int gridColor;

  // selection
  protected bool isSelected;
  protected int rowSelected;
  protected int columnSelected;


	public MTable( int rows, int columns, MFont font, int bgColor, int alignment, int width)
  : this(rows, columns, null, font, 0, bgColor, alignment, width) {}

  protected MTable(
		int rows,
		int columns,
		MFont headerFont,
		MFont bodyFont,
		int headerColor,
		int bodyColor,
		int alignment,
		int width) {
		
    _hasHeader = (headerFont  != null);
    // Counts are stored as sbyte, so rows and columns above 127 wrap.
    this.rows    = (sbyte)rows;
    this.columns = (sbyte)columns;
    
    this.width        = width;
    this.headerHeight = (_hasHeader ? headerFont.getHeight() : 0);
    this.rowHeight    = bodyFont.getHeight();
    
    this.columnWidth          = new short[columns];
    this.extraSpaceIdx        = NO_EXTRA_SPACE;
    
    this.headerFont           = headerFont;
    this.defaultFont          = bodyFont;
    
    this.headerColor          = headerColor;
    this.selectionColor       = bodyColor;
    // One background colour per body row; setRowColors replaces the array, so it needs at least
    // rows entries.
    this.bodyColor            = new int[rows];
    for(int i=0; i<rows; i++)
    	this.bodyColor[i] = bodyColor;
    
    this.alignment            = alignment;
    this.columnAlignment      = new sbyte[columns];
    for(int c=0; c<columns; c++)
      columnAlignment[c]      = USE_DEFAULT_ALIGNMENT;
    
    if(_hasHeader)
      headers                 = new string[columns];
    values                  = new string[rows*columns];
  }

// public methods

  public bool hasHeader(){ return _hasHeader; }
  public string[] getHeaders(){ return headers; }

	public void setHeader( MFont headerFont, int headerColor, string[] header ){
	 	_hasHeader = true;
	 	this.headerColor = headerColor;
	 	this.headerFont = headerFont;
	 	
	 	this.headerHeight = headerFont.getHeight();
	 	// The array is kept by reference, not copied; later changes by the caller show up when
	 	// painting.
	 	headers = header;
	}
  
  public string[] getValues() { return values; }

  public int numberOfRows(){ return rows; }

  public int numberOfColumns(){ return columns; }

  /// <summary>
  /// Each column adds its width, padding and margin; the last margin is dropped. Example: two
  /// columns of 10 give (10+2+1)*2 - 1 = 25.
  /// </summary>
  public int getWidth() {
    int w = 0;
    for(int c=0; c<columns; c++ ) {
      w += columnWidth[c] + CELL_W_PADDING + columnMargin;
    }
    if(columns > 0)
    	w--;
    return w;
  }
  
  public void setWidth(int w){ width = w; }

  /// <summary>
  /// Same rule as getWidth: one trailing margin is removed when anything is drawn. Example: header
  /// 12, two rows of 10: 15 + 2*13 - 1 = 40.
  /// </summary>
  public int getHeight() {
    int h = _hasHeader ? headerHeight + CELL_H_PADDING + rowMargin : 0;
    h += ( rowHeight + CELL_H_PADDING + rowMargin ) * rows;
    
    if(_hasHeader || rows > 0)
    	h--;
    return h;
  }
  
  public void set( int r, int c, string value ){
    if(r == HEADER_ROW){
    	// Needs a header; without one headers is null.
    	headers[c] = value;
    	return;
    }
    values[map(r,c)] = value;
  }
  
	public void setRowColor( int r, int color ){ bodyColor[r] = color; }

	public void setRowColors( int[] colors ){ bodyColor = colors; }

	public void setSelectionFont( MFont font ){ selectionFont = font; }
  
  public void setSelectionColor( int color ){ selectionColor = color; }

  public bool usesGrid() { return _useGrid; }
  public void useGrid( int color ) { _useGrid = true; gridColor = color; }
  
  public int getExtraSpaceIdx() { return extraSpaceIdx; }

  public void setColumnAlignment( int c, int alignment) { columnAlignment[c] = (sbyte)alignment; }
  
  public int getAlignment(int c) {
    int a = columnAlignment[c];
    if(a != USE_DEFAULT_ALIGNMENT)
      return a;
    return alignment;
  }
  
  public int getRowHeight(){ return rowHeight; }
  public int getHeaderHeight(){ return headerHeight; }

  public void setColumnWidth( int c, int width ) {
    columnWidth[c] = (short)width;
    // EXTRA_SPACE is stored as the column's width until layout() replaces it, so getWidth() and
    // painting are off until layout() runs.
    if(width == EXTRA_SPACE) {
      extraSpaceIdx = (sbyte)c;
    }
  }
  public int getColumnWidth(int c) { return columnWidth[c]; }

  // seleção
  public void setSelection(int r, int c) { rowSelected = r;  columnSelected = c; isSelected = true; }
  public int getSelectedRow () { return rowSelected; }
  public int getSelectedColumn(){ return columnSelected; }
  
  /// <summary>
  /// Returns -1 while nothing is selected; otherwise the row's top offset relative to the table,
  /// counting the header band if present.
  /// </summary>
  public int getSelectionTop() {
  	if(!isSelected) return -1;
  	int h = _hasHeader ? headerHeight + CELL_H_PADDING + rowMargin : 0;
    h += ( rowHeight + CELL_H_PADDING + rowMargin ) * rowSelected;
    return h;
  }
  
  public int getSelectionBottom() {
  	if(!isSelected) return -1;
  	// Covers only the text height, not the row's padding and margin.
  	return getSelectionTop()+rowHeight;
  }

  public void unsetSelection() { isSelected = false; }

  public void layout() {
    // se tem uma coluna q e' dona da sobra, dah pra ela depois que tudo foi lidade...
  	// faco aqui o rearranjo de tamanhos, caso contrario perco muito tempo no set
    if(extraSpaceIdx!= NO_EXTRA_SPACE) {
      // Each other column costs its width plus CELL_W_PADDING and columnMargin; the owner gets
      // what is left of width. Example: width 100, two other columns of 20 leave 100 - 2*(20+2+1)
      // = 54. The result can be negative if the fixed columns exceed width.
      int space = width;
      for(int j=0; j<columns; j++) {
        if(j == extraSpaceIdx)
          continue;
        space -= (columnWidth[j] + CELL_W_PADDING + columnMargin);
      }
      columnWidth[extraSpaceIdx] = (short)space;
    }
  }

  public int paint(Graphics g,int x,int y) {
    int yCursor = y;
    // header option
    if(_hasHeader) {
    	// The header fill spans the stored width rather than the sum of column widths, so it
    	// matches the body only after layout() has sized the extra-space column.
    	Sybevo.EVLADEX.GenericReader.MCSS.fillRect(g, headerColor, x,yCursor, this.width+CELL_W_PADDING,  headerHeight + CELL_H_PADDING);
    	int xCursor = x;
      // Iterates over headers.Length, so the header array passed to setHeader must not be longer
      // than columns, or columnWidth is indexed out of range.
      for(int j=0; j < headers.Length; j++) {
				paintCell(g, xCursor, yCursor, j, HEADER_ROW, headerColor, headerFont);
				xCursor += columnWidth[j] + CELL_W_PADDING + columnMargin;
      }
      yCursor += headerHeight + CELL_H_PADDING + rowMargin;
    }
    // table content
    for(int i=0; i<rows; i++) {
      int xCursor = x;
      // columnSelected may be SELECT_ENTIRE_ROW to colour every cell of the selected row.
      bool drawSel = (isSelected && rowSelected == i);
      for(int j=0; j<columns; j++) {
        bool drawCelSel = (drawSel && columnSelected == j);
        bool markedForColoring = drawCelSel || (drawSel && columnSelected == SELECT_ENTIRE_ROW);
        // fonte e cor de fundo depende se selecionado
        int color = markedForColoring ? selectionColor : bodyColor[i];
        // Without a selection font, selected cells keep the default font and only change
        // background.
        MFont font =  markedForColoring && selectionFont != null ? selectionFont : defaultFont;
        
				paintCell(g, xCursor, yCursor, j, i, color, font);
        if(_useGrid) {
          g.setColor(gridColor);
          // x(n)---x(n)
          int xi = j == 0 ? xCursor : xCursor - columnMargin;
          int xf = j == columns-1 ? xCursor+columnWidth[j]+columnMargin : xCursor+columnWidth[j]+columnMargin;
          int yl =  yCursor - CELL_H_PADDING;
          int yf = yCursor + rowHeight + rowMargin;
          g.drawLine(xi,yl,xf,yl); //(x(n)---x(n))
          // x(0)
          // |
          // x(n+1)
          if(j != columns-1)
            g.drawLine(xf,yl,xf,yf);
          // X(0)   X(n)
          // |       |
          // X(n+1)--X(n+1)
          if(i == rows-1)
            g.drawLine(xi,yf,xf,yf);
        }
        xCursor += columnWidth[j] + CELL_W_PADDING + columnMargin;
      }
      yCursor += rowHeight + CELL_H_PADDING + rowMargin;
    }
    // Drops the last row's margin so the returned height equals getHeight() for the same table.
    if(_hasHeader || rows > 0)
    	yCursor--;
    // size
    return yCursor - y;
  }

	private void paintCell(Graphics g,int x, int y, int col, int row, int color, MFont font ) {
		int w = columnWidth[col];
		int cellAlignment = getAlignment(col);
    
    // Header or body
    int h; string value;
		if(row == HEADER_ROW) {
		  h = headerHeight;
		  value = headers[col];
		}
		else {
    	h = rowHeight;
    	value = values[map(row,col)];
    }
		// common paint code
		Sybevo.EVLADEX.GenericReader.MCSS.fillRect(g, color,
     	 col == 0 ? x : x - columnMargin,
     	 row == HEADER_ROW ? y : y - rowMargin,
     	 w + 1 + CELL_W_PADDING,
     	 h + 1 + CELL_H_PADDING);

		// alinha para nao chocar
    x += columnMargin;
    y += rowMargin;

    if(value != null) {
      // Only the horizontal bits decide placement; a value with none of them, or with more than
      // one, draws nothing.
      switch(cellAlignment & (Graphics.LEFT | Graphics.RIGHT | Graphics.HCENTER)) {
    		case Graphics.LEFT :
    			font.drawString(g,value, x ,y, Graphics.LEFT | Graphics.TOP);
    		break;
    		case Graphics.RIGHT :
    			font.drawString(g,value, x + w, y, Graphics.RIGHT | Graphics.TOP);
    		break;
    		case Graphics.HCENTER :
    			font.drawString(g,value, x + w/2, y, Graphics.HCENTER | Graphics.TOP);
    		break;
      }
    }
  }

  // convert row,col to a single dimension
  protected int map( int row, int col ) {
    // Row-major index; r and c are not checked against rows and columns, so an out-of-range column
    // can land in another row.
    return row*columns + col;
  }
}

}

using System;

namespace Sybevo.EVLADEX.Burro {
/// <summary>
/// A month as a table: a header of weekday initials, then one row per week starting on Sunday,
/// each cell holding its day of the month. Months count from 0.
/// </summary>
public class MCalendar : MTable {
  private static readonly string[] WEEKDAYS = { "S", "M", "T", "W", "T", "F", "S" };

  private short year;
  private sbyte month;
  private sbyte firstDay;
  private int daysInMonth;

  public MCalendar(short year, sbyte month, MFont headerFont, MFont bodyFont, int unselectColor, int backgroundColor, int width)
  : base(6, 7, headerFont, bodyFont, backgroundColor, unselectColor, Graphics.HCENTER, width) {
    // Seven equal columns across the width, each with its padding and margin.
    int w = (width + columnMargin) / 7 - CELL_W_PADDING - columnMargin;
    for (int c = 0; c < columns; c++) {
      setColumnWidth(c, w);
      set(HEADER_ROW, c, WEEKDAYS[c]);
    }
    this.year = year;
    setMonth(month);
  }

  public void setYear(short year) { this.year = year; fill(); }
  public void setMonth(sbyte month) { this.month = month; fill(); }

  /// <summary>
  /// Selects the cell of the given day.
  /// </summary>
  public void setDay(sbyte day) {
    int cell = firstDay + day - 1;
    setSelection(cell / columns, cell % columns);
  }

  /// <summary>
  /// The day of the selected cell; below 1 or past the month's end for a blank cell.
  /// </summary>
  public int getDay() { return rowSelected * columns + columnSelected - firstDay + 1; }

  /// <summary>Column of the 1st in the first row.</summary>
  public sbyte getFirstDay() { return firstDay; }

  /// <summary>Column of the month's last day in the last row.</summary>
  public sbyte getLastDay() { return (sbyte)((firstDay + daysInMonth - 1) % columns); }

  public int getDaysInMonth() { return daysInMonth; }

  private void fill() {
    firstDay = (sbyte)new DateTime(year, month + 1, 1).DayOfWeek;
    daysInMonth = DateTime.DaysInMonth(year, month + 1);
    rows = (sbyte)((firstDay + daysInMonth + columns - 1) / columns);
    values = new string[rows * columns];
    for (int d = 1; d <= daysInMonth; d++)
      values[firstDay + d - 1] = Convert.ToString(d);
    // a new month starts on its 1st, where CalendarComp puts its cursor, shown or not
    rowSelected = 0;
    columnSelected = firstDay;
  }
}
}

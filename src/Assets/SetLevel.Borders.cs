using UnityEngine;

public partial class SetLevel
{
    /* Поиск входных точек(при заливке)
     * Входная точка
     * Возвращает:
     * 0 - не входная точка
     * 1 - входная точка
     */
    public static int isEntryPoint(int cell)
    {
        // Slots 1..countColumns of ep are read, one per column. A 0 slot holds no entry point and
        // is skipped, so cell 0 always gives 0. There is no early exit, but the result is 1 as
        // soon as any slot matches.
        int out1 = 0;
        for (int k = 1; k <= countColumns; k++)
        {
            if (ep[k] != 0)
                if (ep[k] == cell) out1 = 1;
        }
        return out1;
    }

    /* Проверка заполнения входных точек
     * Возвращает:
     * 1 - не все входы заполнено
     * 0 - все входное заполнено
     */
    public static int checkFillEntryPoints()
    {
        // Columns whose ep slot is 0 have no entry point and are ignored, so with none set the
        // result is 0. The loop stops at the first entry cell where getNumInCell gives 0.
        int out1 = 0;
        for (int k = 1; k <= countColumns; k++)
        {
            int ec = ep[k];          //Входная ячейка
            if (ec != 0)
                if (getNumInCell(ec) == 0) { out1 = 1; break; }   //входная точка не закрыта
        }
        return out1;
    }

    /* Начальная установка стен
     */
    public static void initWalls()
    {
        // Clears cells 1..countCells, where 0 means no wall. Slot 0 of each array is left as it
        // was.
        for (int k = 1; k <= countCells; k++)
        {
            lb[k] = 0; //Нет левой стены
            rb[k] = 0; //Нет правой стены
            ub[k] = 0; //Нет верхней стены
            db[k] = 0; //Нет нижней стены
        }
    }

    //Выдает параметры по стенам для всех ячеек
    //Для связи со скриптом уровня
    public static int getLb(int cell)
    { return lb[cell]; }
    public static int getRb(int cell)
    { return rb[cell]; }
    public static int getUb(int cell)
    { return ub[cell]; }
    public static int getDb(int cell)
    { return db[cell]; }
    /// <summary>
    /// There is no range check in these getters and setters: a cell outside the wall arrays throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void setLb(int cell, int state)
    { lb[cell] = state; }
    public static void setRb(int cell, int state)
    { rb[cell] = state; }
    public static void setUb(int cell, int state)
    { ub[cell] = state; }
    public static void setDb(int cell, int state)
    { db[cell] = state; }

    /// <summary>
    /// Rows count upward (up is row + 1, down is row - 1) and columns grow to the right. Whatever
    /// getCellRC returns for a row or column off the grid is passed straight back.
    /// </summary>
    public static int getLeftCell(int cell)   //Находит ячейку левее данной
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw, cl - 1);
        return outc;
    }

    public static int getRightCell(int cell)   //Находит ячейку правее данной
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc= getCellRC(rw, cl + 1);
        return outc;
    }

    public static int getUpCell(int cell)   //Находит ячейку выше данной
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw + 1, cl);
        return outc;
    }

    public static int getDownCell(int cell)   //Находит ячейку ниже данной
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw-1, cl);
        return outc;
    }

    public static int getUpRightCell(int cell)   //Находит ячейку выше и правее
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw + 1, cl + 1);
        return outc;
    }

    public static int getUpLeftCell(int cell)   //Находит ячейку выше и левее
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw + 1, cl - 1);
        return outc;
    }

    public static int getDownRightCell(int cell)   //Находит ячейку ниже и правее
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw - 1, cl + 1);
        return outc;
    }

    public static int getDownLeftCell(int cell)   //Находит ячейку ниже и левее
    {
        int rw = getCellRow(cell);
        int cl = getCellColumn(cell);
        int outc = getCellRC(rw - 1, cl - 1);
        return outc;
    }

    //Параметры уровня
    public static int getCountColumns()
    { return countColumns; }
    public static int getCountRows()
    { return countRows; }
    /// <summary>
    /// num is a column, 1..countColumns. A 0 here is what the checks above treat as no entry point.
    /// </summary>
    public static int getStateEntryPoint(int num)
    {
        return ep[num];
    }
    /*  Проверка, есть ли блоки в выходных точках
     *  Входная точка
     * Возвращает:
     * 0 - Выходной точки нет
     * 1 - Выходная точка есть
     */
    public static int checkInOp(int cell)
    {
        // Scans one op slot per column, 1..countColumns, and returns 1 if any slot equals cell.
        int out1 = 0;
        for (int k = 1; k <= countColumns; k++)
        {
            if (op[k] == cell) out1 = 1;
        }
        return out1;
    }

}

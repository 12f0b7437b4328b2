/*
 * Moves tabular text between .xlsx files and 2D string arrays using NPOI. GetDataMatrix reads a
 * fixed rectangle of cells from one sheet. WriteDataMatrix builds a new workbook with a single
 * sheet and overwrites the target file. The List overload first pads ragged rows into a rectangle,
 * then hands it to the array overload. All three methods catch any exception, show its message and
 * stack trace in a Revit TaskDialog, and signal failure with null or false instead of throwing.
 */
using System.Collections.Generic;

namespace Zenvavan.Service
{
    public static class Excel
    {
        public static string[,] GetDataMatrix(string path, int rowCount, int columnCount)
        {
            // Reads from the first sheet, index 0.
            return GetDataMatrix(path, 0, rowCount, columnCount);
        }
        public static string[,] GetDataMatrix(string path, int sheetIndex, int rowCount, int columnCount)
        {
            // Cells for rows that do not exist in the sheet stay null rather than empty; a failed
            // read returns null.
            string[,] data = new string[rowCount, columnCount];

            try
            {
                using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    NPOI.XSSF.UserModel.XSSFWorkbook hssfwb = new NPOI.XSSF.UserModel.XSSFWorkbook(stream);
                    // The sheet is fetched by index, and its name is then used to look it up
                    // again. An index past the last sheet throws, which the catch below turns into
                    // a null result.
                    NPOI.XSSF.UserModel.XSSFSheet sheet = (NPOI.XSSF.UserModel.XSSFSheet)hssfwb.GetSheet(hssfwb.GetSheetAt(sheetIndex).SheetName);
                    for (int row = 0; row < rowCount; row++)
                    {
                        // The bounds come from the caller, not from the sheet. For example,
                        // rowCount 10 on a sheet with 4 used rows leaves rows 4 to 9 to the else
                        // branch.
                        if (sheet.GetRow(row) != null)
                        {
                            for (int col = 0; col < columnCount; col++)
                            {
                                NPOI.SS.UserModel.ICell cell = sheet.GetRow(row).GetCell(col);
                                // A row can have gaps. A missing cell inside an existing row reads
                                // as an empty string, not null.
                                if (cell != null)
                                {
                                    data[row, col] = cell.ToString();
                                }
                                else
                                {
                                    data[row, col] = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            // The new row and cells exist only in the in-memory workbook. It is
                            // never written back, and the file was opened read-only, so the file
                            // on disk is unchanged.
                            NPOI.XSSF.UserModel.XSSFRow newRow = (NPOI.XSSF.UserModel.XSSFRow)sheet.CreateRow(row);
                            for (int col = 1; col < data.GetLength(1); col++)
                            {
                                NPOI.XSSF.UserModel.XSSFCell newCell = (NPOI.XSSF.UserModel.XSSFCell)sheet.GetRow(row).CreateCell(col);
                                newCell.SetCellValue(string.Empty);
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                Autodesk.Revit.UI.TaskDialog taskDial = new Autodesk.Revit.UI.TaskDialog("Error!");
                taskDial.MainContent = error.Message + "\n" + error.StackTrace;
                taskDial.Show();
                return null;
            }

            return data;
        }

        public static bool WriteDataMatrix(string path, string[,] array)
        {
            try
            {
                NPOI.XSSF.UserModel.XSSFWorkbook workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();
                NPOI.XSSF.UserModel.XSSFSheet sht1 = (NPOI.XSSF.UserModel.XSSFSheet)workbook.CreateSheet("Sheet1");

                // Dimension 0 gives the rows and dimension 1 the columns. A 3×2 array fills rows
                // 0–2, each with cells 0–1.
                for (int i = 0; i < array.GetLength(0); i++)
                {
                    NPOI.XSSF.UserModel.XSSFRow row = (NPOI.XSSF.UserModel.XSSFRow)sht1.CreateRow(i);
                    for (int j = 0; j < array.GetLength(1); j++)
                    {
                        NPOI.XSSF.UserModel.XSSFCell cell = (NPOI.XSSF.UserModel.XSSFCell)sht1.GetRow(i).CreateCell(j);
                        // Null entries are written as empty strings, so every cell in the
                        // rectangle exists in the output.
                        if (array[i, j] != null)
                        {
                            cell.SetCellValue(array[i, j]);
                        }
                        else
                        {
                            cell.SetCellValue(string.Empty);
                        }
                    }
                }
                // Only the first column is auto-sized; the others keep their default width.
                sht1.AutoSizeColumn(0);
                // FileMode.Create replaces any existing file at the path.
                using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    workbook.Write(stream);
                    stream.Close();
                }
                return true;
            }
            catch (System.Exception error)
            {
                Autodesk.Revit.UI.TaskDialog taskDial = new Autodesk.Revit.UI.TaskDialog("Error!");
                taskDial.MainContent = error.Message + "\n" + error.StackTrace;
                taskDial.Show();
                return false;
            }
        }
        public static bool WriteDataMatrix(string path, List<List<string>> data)
        {
            try
            {
                var size = new List<int>();
                // Row lengths are collected so the widest row sets the column count. An empty list
                // makes Max throw, and a null inner list makes Count throw. Both reach the catch
                // and return false.
                data.ForEach((n) => size.Add(n.Count));
                string[,] array = new string[data.Count, System.Linq.Enumerable.Max(size)];
                for (int i = 0; i < array.GetLength(0); i++)
                {
                    for (int j = 0; j < array.GetLength(1); j++)
                    {
                        try
                        {
                            // Indexing past the end of a shorter row throws, and the catch fills
                            // that slot with an empty string. Rows of lengths 2 and 4 give a 2×4
                            // array, and the first row's last two cells become empty.
                            array[i, j] = data[i][j];
                        }
                        catch
                        {
                            array[i, j] = string.Empty;
                        }
                    }
                }
                // The array overload handles its own errors, showing its dialog and returning
                // false, so the catch here does not see write failures.
                return WriteDataMatrix(path, array);
            }
            catch (System.Exception error)
            {
                Autodesk.Revit.UI.TaskDialog taskDial = new Autodesk.Revit.UI.TaskDialog("Error!");
                taskDial.MainContent = error.Message + "\n" + error.StackTrace;
                taskDial.Show();
                return false;
            }
        }
    }
}

/*
 * Links employees to invoices or notes with a points value in the InvoiceEmployee table, whose
 * layout is StrQuery, and builds reports from those links. Every method works through the single
 * shared command Database.MySQLClass.cmd1 and resets its text and parameters. Calls must therefore
 * not overlap, and any reader opened on that command must be closed before the next call. insert,
 * update and Delete return false on any error. AllEmployeeConnect fills a grid with one link per
 * row, and the two DataTable methods sum points per employee over a date range, one through
 * invoices and money rows, the other through notes and accounts.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    public class InvoiceEmployee
    {
        /// <summary>
        /// Auto-increment key; it stays 0 until insert reads it back.
        /// </summary>
        public long Id { set; get; }
        public string theEmpID { set; get; }
        /// <summary>
        /// AllEmployeeConnect filters on this invoice key only when NoteId is blank, and on NoteId
        /// otherwise.
        /// </summary>
        public long theInvoiceId { set; get; }
        public double Points { set; get; }
        public string NoteId { set; get; }
        public InvoiceEmployee()
        {
            theInvoiceId = 0;
            Points = 0;
            theEmpID = "";
            NoteId = "";
        }
        public bool insert()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText =
                    "INSERT INTO InvoiceEmployee(theEmpID,NoteId,Points,theInvoiceId) " +
                    "VALUES (@theEmpID,@NoteId,@Points,@theInvoiceId);";
                // Appended so that ExecuteScalar returns the key generated by this INSERT.
                Classes.Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theEmpID", theEmpID);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@NoteId", NoteId);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Points", Points);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theInvoiceId", theInvoiceId);
                // On any exception Id keeps its old value and false is returned.
                this.Id = Convert.ToInt64(Classes.Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch
            {

            }
            return false;
        }
        public bool update()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText =
               "UPDATE InvoiceEmployee SET " + Environment.NewLine +
                    "theEmpID = @theEmpID ," + Environment.NewLine +
                    "NoteId = @NoteId," + Environment.NewLine +
                    "Points = @Points," + Environment.NewLine +
                    "theInvoiceId = @theInvoiceId" + Environment.NewLine +
                    "WHERE Id = @Id;";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theEmpID", this.theEmpID);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@NoteId", this.NoteId);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Points", this.Points);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theInvoiceId", this.theInvoiceId);
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Id", this.Id);
                // Rows affected are not checked, so an Id that matches no row still returns true.
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;

        }
        /// <summary>
        /// Static, so it needs only the key text; as with update, a key that matches no row still
        /// returns true.
        /// </summary>
        public static bool Delete(string ID)
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText =

                " Delete From invoiceemployee  WHERE id = @ID; ";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;
        }

        public static void AllEmployeeConnect(DataGridView dgv, string InvId, string NoteId, bool Archive = false)
        {
            // A blank or whitespace NoteId filters by invoice, otherwise by note. For example,
            // NoteId "" with InvId "15" lists the links of invoice 15, while NoteId "7" ignores
            // InvId. The join drops links whose employee is missing from Employees.
            Classes.Database.MySQLClass.cmd1.CommandText =
                "SELECT invEmp.id,invEmp.theempid,emp.employeestring " + Environment.NewLine +
                "FROM invoiceemployee as invEmp " + Environment.NewLine +
                "JOIN Employees as emp ON emp.employeeid = invEmp.theempid " + Environment.NewLine +
                "WHERE " +
                (string.IsNullOrWhiteSpace(NoteId) ? " theInvoiceId = @InvId " :
                " NoteId = @NoteId ") +
                "  ORDER BY id DESC;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            // Both parameters are always added, though the text uses only the one chosen above.
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@InvId", InvId);
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@NoteId", NoteId);
            MySqlDataReader Reader = null;

            // Opened outside the try, so a query error reaches the caller, while an error during
            // reading is swallowed and can leave the grid partly filled.
            Reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

            try
            {
                while (Reader.Read())
                {
                    // Rows are appended as link id, employee id and employee name; existing grid
                    // rows are not cleared first.
                    dgv.Rows.Add(new string[]
                    {
                        DataReaderExtensions.GetValue<string>(Reader, 0),
                        DataReaderExtensions.GetValue<string>(Reader, 1),
                        DataReaderExtensions.GetValue<string>(Reader, 2)
                    });
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader?.Close();
            }

        }
        public static DataTable AllEmployeeInvoiceDt(string date1, string date2, string storeid = "")
        {
            // Built from the inside out. Links are joined to employees and to invoices dated
            // within the range, then to money detail rows by invoice to pick up a money id, then
            // to money rows whose type contains Invoice. The DISTINCT on the middle level
            // collapses the identical rows that the store join produces when an invoice has
            // several detail lines in that store. Results are grouped per employee, with points
            // summed and rounded to one decimal. Header text comes from Functions.getLangStr,
            // apart from the fixed points header.
            Classes.Database.MySQLClass.cmd1.CommandText =
                $" SELECT DISTINCT mdata.theempid AS '{Functions.getLangStr("EmployeeNumber")}',mdata.employeestring '{Functions.getLangStr("Employee")}',mdata.invoiceid '{Functions.getLangStr("theinvoiceid")}',ROUND(SUM(Points),1) AS 'النقاط',m.moneystring '{Functions.getLangStr("Invoice")}' " + Environment.NewLine +
                " FROM money AS m JOIN " + Environment.NewLine +
                " (SELECT DISTINCT empInv.*,mdet.moneyid  " + Environment.NewLine +
                " FROM moneydet AS mdet JOIN ( " + Environment.NewLine +
                " SELECT invEmp.id,emp.employeestring,i.invoiceid,invEmp.theempid,invEmp.Points " + Environment.NewLine +
                " FROM invoiceemployee AS invEmp  " + Environment.NewLine +
                " JOIN Employees AS emp ON emp.employeeid = invEmp.theempid  " + Environment.NewLine +
                " JOIN Invoices AS i ON i.invoiceid = invEmp.theinvoiceid  " + Environment.NewLine +
                (storeid != "" && storeid != "-1" ? " JOIN invoicesdet AS idet ON idet.theinvoiceid = i.invoiceid AND idet.storeid = @storeid " : "") + Environment.NewLine +
                " WHERE DATE(i.invoicedate) BETWEEN DATE(@date1) AND DATE(@date2)  " + Environment.NewLine +
                " ORDER BY id DESC) AS empInv " + Environment.NewLine +
                " ON empInv.invoiceid = mdet.theInvoiceId) AS mdata " + Environment.NewLine +
                " ON mdata.moneyid = m.moneyid " + Environment.NewLine +
                " WHERE m.moneytype LIKE '%Invoice%' " + Environment.NewLine +
                " GROUP BY mdata.theempid " + Environment.NewLine +
                " ORDER BY mdata.employeestring;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            // @storeid is added even when the store join is left out; that join is used only when
            // storeid is neither empty nor "-1".
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@storeid", storeid);
            // DATE() on both sides makes the range inclusive by whole days, so equal bounds cover
            // every invoice time on that day.
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
            DataTable dt = new DataTable();
            // The invoice number and invoice text columns are not aggregated, so each employee row
            // shows values from just one of its grouped rows.
            MySqlDataAdapter Adapter = new MySqlDataAdapter(Classes.Database.MySQLClass.cmd1);
            Adapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// As in the invoice report, points here are summed over each employee's linked rows.
        /// The first column holds the employee Id under the
        /// employee number header.
        /// </summary>
        public static DataTable AllEmployeeNotesDt(string date1, string date2)
        {
            // Only links whose NoteId matches a note dated in the range, and whose note title
            // matches an account id, are counted; links tied only to invoices drop out at the
            // inner joins. Points are summed here without the rounding used in the invoice report.
            Classes.Database.MySQLClass.cmd1.CommandText =
        $" SELECT DISTINCT emp.employeeid AS '{Functions.getLangStr("EmployeeNumber")}',emp.employeestring AS '{Functions.getLangStr("Employee")}',n.noteid AS '{Functions.getLangStr("Number")}',SUM(Points) AS 'النقاط',acc.accountstring AS '{Functions.getLangStr("AccountName")}' " + Environment.NewLine +
        " FROM invoiceemployee AS invEmp  " + Environment.NewLine +
        " JOIN Employees AS emp ON emp.employeeid = invEmp.theempid  " + Environment.NewLine +
        " JOIN notes AS n ON n.noteid = invEmp.noteid  " + Environment.NewLine +
        " JOIN accounts AS acc ON acc.accountid = n.notetitle " + Environment.NewLine +
        " WHERE DATE(n.notedate1) BETWEEN DATE(@date1) AND DATE(@date2) " + Environment.NewLine +
        " GROUP BY emp.employeeid " + Environment.NewLine +
        " ORDER BY emp.employeestring;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            // DATE() on both bounds makes the range inclusive by whole days.
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
            DataTable dt = new DataTable();
            MySqlDataAdapter Adapter = new MySqlDataAdapter(Classes.Database.MySQLClass.cmd1);
            // The note number and account name are not aggregated, so each employee row carries
            // the values of only one of its notes.
            Adapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Only Id has a key or index and no column has a default, so insert supplies every field;
        /// MyISAM tables take no part in transactions.
        /// </summary>
        public static string StrQuery =
            "CREATE TABLE IF NOT EXISTS InvoiceEmployee (Id BIGINT AUTO_INCREMENT" +
            ",theEmpID VARCHAR(30),theInvoiceId BIGINT,Points DOUBLE" +
            ",NoteId VARCHAR(30)" +
            ",PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}

/*
 * Stores lesson records in the Lessons table: tester, student, trainer and car references, a
 * result, a date and an exam number. Insert, update and delete act on the row the object holds,
 * retreiveLesson loads one row by id, and LesssonAll returns a filtered table for display. Every
 * statement goes through the shared MySQLClass.cmd1, and the write methods catch only
 * MySqlException and return false.
 */
using System;
using System.Data;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    class Lessons
    {
        public long Id { get; set; }
        public string Tester { get; set; }
        public string StudentId { get; set; }
        public string TrainerId { get; set; }
        public string CarId { get; set; }
        public string Result { get; set; }
        public DateTime LDate { get; set; }
        public string Exam { get; set; }


        public Lessons()
        {
            Tester = "";
            StudentId = "";
            Result = "";
            TrainerId = "";
            CarId = "";
            LDate = DateTime.Now;
            // "0" is the no-exam value: LesssonAll shows an empty exam column for it, and passing
            // "0" as its exam argument skips that filter.
            Exam = "0";
        }

        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                     " INSERT INTO Lessons (Tester,StudentId,Result,TrainerId,CarId,LDate,Exam) VALUES (?Tester, ?StudentId, ?Result, ?TrainerId, ?CarId, ?LDate, ?Exam);";
                // ExecuteScalar then returns the new auto-increment key, stored in Id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Tester", Tester));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StudentId", StudentId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Result", Result));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TrainerId", TrainerId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CarId", CarId));
                // The date is sent as text formatted with HelperVars.DateOnlyFormat, not as a
                // DateTime.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LDate", LDate.ToString(HelperVars.DateOnlyFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Exam", Exam));
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;
        }

        public bool update()
        {
            try
            {
                // Writes every field, LDate in the same text format as insert, to the row with
                // this Id; true is returned even if no row matched.
                MySQLClass.cmd1.CommandText =
                    " UPDATE Lessons SET " +
                    " Tester = ?Tester, " +
                    " StudentId = ?StudentId, " +
                    " Result = ?Result, " +
                    " TrainerId = ?TrainerId, " +
                    " CarId = ?CarId, " +
                    " LDate = ?LDate, " +
                    " Exam = ?Exam " +
                    " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Tester", Tester));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StudentId", StudentId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Result", Result));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TrainerId", TrainerId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CarId", CarId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LDate", LDate.ToString(HelperVars.DateOnlyFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Exam", Exam));

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }


            return false;

        }

        public bool delete()
        {
            try
            {

                MySQLClass.cmd1.CommandText = " DELETE FROM Lessons WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;
        }

        public void retreiveLesson(string Id)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM Lessons WHERE Id = ?Id LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Id", Id));
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.Read())
            {
                // this. is needed because the parameter Id hides the property. Columns are read by
                // position as Tester, StudentId, Result, TrainerId, CarId, LDate, Exam, and a
                // missing row leaves every field unchanged.
                this.Id = Reader.GetInt64(0);
                Tester = Reader.GetValue<string>(1);
                StudentId = Reader.GetValue<string>(2);
                Result = Reader.GetValue<string>(3);
                TrainerId = Reader.GetValue<string>(4);
                CarId = Reader.GetValue<string>(5);
                LDate = Reader.GetDateTime(6);
                Exam = Reader.GetValue<string>(7);

            }
            Reader.Close();
        }


        public static DataTable LesssonAll(string Tester, string StudId, string TrainerId, string CarId, string from, string to, string result, string exam)
        {
            // The inner join drops lessons whose StudentId matches no account, while the left
            // joins show a missing trainer or car as an empty string. Each filter is added only
            // for a non-blank value; Tester matches as a substring, the others exactly. The exam
            // filter is left out only for exactly "0", so any other value, empty included, filters
            // on it. The aliases become the DataTable's column headers, and the exam column is
            // empty for 0 or shows the word plus the number.
            MySQLClass.cmd1.CommandText =
                    "SELECT Id as 'الرقم',Tester as 'الفاحص',ac.accountstring as 'الطالب',IFNULL(act.accountstring,'') AS 'المدرب',IFNULL(res.resourcestring,'') AS 'المركبة',Result as 'النتيجة',DATE_FORMAT(LDate,'%Y-%m-%d') as 'التاريخ',IF(Exam != 0,CONCAT('امتحان ',Exam),'') AS 'التست' "
                    + " FROM Lessons as l join accounts as ac on ac.accountid = l.studentid "
                    + " LEFT JOIN accounts AS act ON act.accountid = l.TrainerId "
                    + " LEFT JOIN resources AS res ON res.resourceid = l.CarId "
                    + " WHERE DATE(LDATE) BETWEEN DATE(?from) AND DATE(?to) "
                    + (string.IsNullOrWhiteSpace(Tester) ? "" : " AND Tester LIKE CONCAT('%', ?Tester, '%') ")
                    + (string.IsNullOrWhiteSpace(StudId) ? "" : " AND StudentId = ?StudId ")
                    + (string.IsNullOrWhiteSpace(TrainerId) ? "" : " AND TrainerId = ?TrainerId ")
                    + (string.IsNullOrWhiteSpace(CarId) ? "" : " AND CarId = ?CarId ")
                     + (exam == "0" ? "" : " AND exam = ?exam ")
                    + (string.IsNullOrWhiteSpace(result) ? "" : " AND Result = ?result ")
                    + " ORDER BY id DESC;";
            // All eight parameters are bound each time; those whose filter was omitted go unused.
            // Rows come highest Id first.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?from", from));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?to", to));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Tester", Tester));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StudId", StudId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TrainerId", TrainerId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CarId", CarId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?exam", exam));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?result", result));
            DataTable dt_banks = new DataTable();
            MySqlDataAdapter adaprt = new MySqlDataAdapter(MySQLClass.cmd1);
            adaprt.Fill(dt_banks);
            return dt_banks;
        }
    }
}

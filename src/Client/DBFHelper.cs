using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using ZvitData;
using DMF.Configuration2;
using ZvitOleDb;
using DMF.Config;

namespace ZvitClientInterface.Client
{
	public class DBFHelper
	{
		/// <summary>
		/// Получить таблицу из DBF
		/// </summary>
		/// <param name="pathToDBF">путь к файлу dbf</param>
		/// <returns>таблица</returns>
		public static DataTable GetDBFTable(String pathToDBF)
		{
			DataTable dt = new DataTable();

			ZOleDbConnection connection = new ZOleDbConnection();
			// The provider treats the directory as the database and the file name as the table, so
			// the path must include a directory.
			String tableName = Path.GetFileName(pathToDBF);
			String directory = Path.GetDirectoryName(pathToDBF);

			connection.ConnectionString = "Provider=VFPOLEDB.1;Data Source=" + directory;

			try
			{
				connection.Open();
				DbCommand comm = connection.CreateCommand();
				comm.CommandText = "SELECT * FROM " + tableName;
				DbDataReader dr = comm.ExecuteReader();

				dt.Load(dr);
				dr.Close();
			}
			catch (Exception e)
			{
				// Callers get a plain Exception carrying only the message; the original type and
				// stack trace are not kept.
				throw new Exception(e.Message);
			}
			finally
			{
				connection.Close();
			}

			return dt;
		}

		public static Boolean CreateDBF(DataTable dt, String path, String tableName)
		{
			// Only the structure is written; the rows of dt are read just to size numeric fields.
			// Without columns nothing on disk is touched.
			if (dt.Columns.Count > 0)
			{

				#region Операции с типами

				// A column type missing from this map throws KeyNotFoundException while the field
				// list is built, after an existing target file has already been deleted.
				var dataTypeNames = new Dictionary<string, string> 
                                    {
																			{"System.Int64", "NUMERIC"},
																			{"System.Int32", "NUMERIC"},
																			{"System.String", "CHARACTER" },
																			{"System.Double", "NUMERIC" },
																			{"System.DateTime", "DATE"},
																			{"System.Int16", "INTEGER"},
																			{"System.Decimal", "NUMERIC"},
																			{"System.Byte[]", "BLOB"},
																			{"System.Single", "NUMERIC"}
                                    };

				#endregion

				#region Соединение

				ZOleDbConnection connection = new ZOleDbConnection();
				String tmpTableName = String.Empty;

				// предварительно формируем имя таблицы, необходимо для того, 
				// чтобы при создании при создании таблицы не обрезать файл, тем самым не «засорять» базу временными файлами
				if (tableName.Length > 8)
				{
					tmpTableName = tableName.Remove(8) + ".DBF";
				}
				else
				{
					tmpTableName = tableName + ".DBF";
				}

				connection.ConnectionString = "Provider=VFPOLEDB.1;Data Source=" + path;

				string dbfPath = Path.Combine(path, tmpTableName);
				if (File.Exists(dbfPath))
				{
					File.Delete(dbfPath);
				}

				StringBuilder fields = new StringBuilder();

				// формируем список полей
				foreach (DataColumn dc in dt.Columns)
				{
					string dataSize = string.Empty;
					// A DataColumn's MaxLength is -1 or positive, so every string column becomes
					// CHARACTER(254).
					if (dc.DataType == typeof(string) && dc.MaxLength >= -1)
					{
						dataSize = "(" + 254 + ")";
					}
					// Width comes from the text of the values, using the current culture's decimal
					// separator. With a comma separator, "-1234,5" and "12,375" give integer part
					// 5 (sign included) and fraction 3. The total width (integer part, separator
					// and fraction) is raised to at least 14, giving "(14,3)".
					if (dc.DataType == typeof(double) || dc.DataType == typeof(decimal))
					{
						// Будем определять ширину целой и дробной части (полей)
						int integ = 0; int r = 0;
						foreach (DataRow dr in dt.Rows)
						{
							var val = dr[dc].ToString();
							if (val != string.Empty)
							{


								// Определяем длину целой части
								var pointIndex = val.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
								if (pointIndex == -1)
								{
									pointIndex = val.Length;
								}

								if (pointIndex > integ)
								{
									integ = pointIndex;
								}

								// Определяем длину дробной части
								int tmp = (val.Length - pointIndex) - 1;
								if (tmp > r)
								{
									r = tmp;
								}
							}
						}
						// Получаем ширину числа
						dataSize = String.Format("({0},{1})", integ + r + 1 < 14 ? 14 : integ + r + 1, r);
					}

					// Field names are cut to 10 characters, so columns sharing their first 10
					// characters produce duplicate fields.
					string fieldName = dc.ColumnName.Length > 10 ? dc.ColumnName.Remove(10) : dc.ColumnName;

					fields.Append("[" + fieldName + "] " + dataTypeNames[dc.DataType.ToString()] + dataSize + ", ");
				}
				// The table is first created under a random name, then copied in FoxPlus format to
				// the target name.
				string uniqueName = (Path.GetRandomFileName() + ".DBF").ToUpper();

				// формируем строку для создания базрверем временной таблицы
				string createTable = " CREATE TABLE" + " " + uniqueName + " " + "( " + fields.ToString().TrimEnd(' ', ',') + " )";

				try
				{
					connection.Open();

					using (ZOleDbCommand comm = connection.CreateCommand())
					{
						// выполняем код на создание временной таблицы
						comm.CommandType = CommandType.StoredProcedure;
						comm.CommandText = "ExecScript";
						comm.AddParameter("myScript", DbType.String).Value = createTable;
						comm.ExecuteNonQuery();

						// закрываем созданную таблицу
						comm.Parameters["myScript"].Value = "CLOSE TABLES ALL";
						comm.ExecuteNonQuery();

						// переносим даные из эталонной таблицы во временную, в указаную директорию
						StringBuilder sb = new StringBuilder();
						sb.Append("USE ");
						sb.Append(uniqueName);
						sb.Append("\r\n");
						sb.Append("COPY TO ");
						sb.Append(tmpTableName);
						sb.Append(" TYPE FOXPLUS ");
						sb.Append("\r\n");
						sb.Append("CLOSE TABLES ALL");

						comm.Parameters["myScript"].Value = sb.ToString();
						comm.ExecuteNonQuery();
						sb.Length = 0;
					}

					// True only when all three scripts ran; an exception still propagates after
					// the cleanup below.
					return true;
				}
				finally
				{
					// Runs on success and on failure, removing the temporary table and any memo
					// file created for BLOB columns.
					if (connection != null && connection.State == ConnectionState.Open)
					{
						connection.Close();
					}

					string uniqueDbfPath = Path.Combine(path, uniqueName);
					if (File.Exists(uniqueDbfPath))
					{
						File.Delete(uniqueDbfPath);
					}

					uniqueDbfPath = Path.ChangeExtension(uniqueDbfPath, ".FPT");
					if (File.Exists(uniqueDbfPath))
					{
						File.Delete(uniqueDbfPath);
					}
				}

				#endregion

			}
			else
			{
				return false;
			}
		}

	}
}

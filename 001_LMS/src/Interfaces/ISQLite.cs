/*
 * Supplies a SQLite-net connection.
 */
using SQLite;

namespace LMS.Interfaces
{
	public interface ISQLite
	{
		SQLiteConnection GetConnection();
	}
}

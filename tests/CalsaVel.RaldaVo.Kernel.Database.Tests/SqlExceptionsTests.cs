/*
 * Checks that every SQL error translation type derives from GenericSqlException and keeps both the
 * message and the original SqlException as its inner exception.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using CalsaVel.RaldaVo.Kernel.Database;
using Xunit;

namespace CalsaVel.RaldaVo.Kernel.Database.Tests
{
	public class SqlExceptionsTests
	{
		[Fact]
		public void EachTranslatedExceptionIsAGenericSqlExceptionCarryingTheSqlException()
		{
			// SqlException has no public constructor.
			SqlException se = (SqlException)FormatterServices.GetUninitializedObject(typeof(SqlException));
			// Eight constructors, one per translated exception type, each called with the same
			// message and SqlException.
			Func<string, SqlException, GenericSqlException>[] translations =
			{
				(m, e) => new SqlNonExistantDatabaseException(m, e),
				(m, e) => new SqlNetworkException(m, e),
				(m, e) => new SqlDbServerLoginException(m, e),
				(m, e) => new SqlNonExistantDbServerException(m, e),
				(m, e) => new SqlTxDeadlockVictimException(m, e),
				(m, e) => new SqlOptimisticLockException(m, e),
				(m, e) => new SqlUniquenessException(m, e),
				(m, e) => new SqlDiskSpaceException(m, e),
			};
			foreach (var translate in translations)
			{
				try
				{
					// Throwing and catching as GenericSqlException proves the base type. A type
					// that did not derive from it would escape the catch and fail the test.
					throw translate("failed", se);
				}
				catch (GenericSqlException ex)
				{
					Assert.Equal("failed", ex.Message);
					Assert.Same(se, ex.InnerException);
				}
			}
		}
	}
}

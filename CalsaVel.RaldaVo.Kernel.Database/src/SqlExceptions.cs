/*
 * Declares eight exception types, each deriving from GenericSqlException and adding no members of
 * its own, so a handler can catch the shared base for any of them or catch one subtype alone;
 * every constructor takes a message and a SqlException and passes both to the base unchanged.
 */
using System;
using System.Data.SqlClient;

namespace CalsaVel.RaldaVo.Kernel.Database
{
    public class SqlNonExistantDatabaseException : GenericSqlException
    {
        /// <summary>
        /// This class stores nothing itself, so whatever the exception exposes comes from
        /// GenericSqlException.
        /// </summary>
        public SqlNonExistantDatabaseException(String msg, SqlException se) : base(msg, se) { }
    }

    public class SqlNetworkException : GenericSqlException
    {
        public SqlNetworkException(String msg, SqlException se) : base(msg, se) { }
    }
    public class SqlDbServerLoginException : GenericSqlException
    {
        public SqlDbServerLoginException(String msg, SqlException se) : base(msg, se) { }
    }
    
    public class SqlNonExistantDbServerException : GenericSqlException
    {
        public SqlNonExistantDbServerException(String msg, SqlException se) : base(msg, se) { }
    }
    public class SqlTxDeadlockVictimException : GenericSqlException
    {
        public SqlTxDeadlockVictimException(String msg, SqlException se) : base(msg, se) { }
    }
    public class SqlOptimisticLockException : GenericSqlException
    {
        public SqlOptimisticLockException(String msg, SqlException se) : base(msg, se) { }
    }
    public class SqlUniquenessException : GenericSqlException
    {
        public SqlUniquenessException(String msg, SqlException se) : base(msg, se) { }
    }
    public class SqlDiskSpaceException : GenericSqlException
    {
        /// <summary>
        /// As with the other seven, an instance can only be built with a message and a
        /// SqlException, since there is no parameterless constructor.
        /// </summary>
        public SqlDiskSpaceException(String msg, SqlException se) : base(msg, se) { }
    }
}

using System;
using System.Data.SqlClient;

namespace CalsaVel.RaldaVo.Kernel.Database
{
    /// <summary>
    /// Base of the translated SQL Server exceptions; the SqlException it stands for is kept as
    /// the inner exception.
    /// </summary>
    public class GenericSqlException : Exception
    {
        public GenericSqlException(String msg, SqlException se) : base(msg, se) { }
    }
}

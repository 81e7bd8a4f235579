using System;
using System.Data;
using System.Data.Common;
using VALVINOR.Core;

namespace Activities.DataBaseSQL.Core
{
    /// <summary> A query command that binds its parameters the way its provider expects. </summary>
    public interface IDataBaseCommand
    {
        void AddParameters(ExpressionArguments parameters);

        void SetCommandTimeout(int timeout);

        IDataReader ExecuteReader();

        void ClearParameters();
    }

    /// <summary> Common part of the provider commands: each one only names its parameters. </summary>
    public abstract class DataBaseCommand<TCommand> : IDataBaseCommand where TCommand : DbCommand
    {
        protected DataBaseCommand(TCommand command, string query)
        {
            Command = command;
            Command.CommandText = query;
        }

        protected TCommand Command { get; }

        /// <summary> A parameter for one named value (null is sent as DBNull). </summary>
        protected abstract DbParameter CreateParameter(string name, object value);

        public void AddParameters(ExpressionArguments parameters)
        {
            foreach (var p in parameters.ExecutedValues)
                Command.Parameters.Add(CreateParameter(p.Key ?? "", p.Value ?? DBNull.Value));
        }

        public void SetCommandTimeout(int timeout) => Command.CommandTimeout = timeout;

        public IDataReader ExecuteReader() => Command.ExecuteReader();

        public void ClearParameters() => Command.Parameters.Clear();
    }
}

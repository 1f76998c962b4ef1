/*
 * Describes one procedure call within a transaction, with its parameters and key lists;
 * PrimaryKeyQueryIndex starts at -1.
 */
namespace Database.Common
{
    public class TransactionQuery
    {
        public string ProcedureName { get; set; }
        public ParameterList SQLParameters { get; set; } = new ParameterList();
        public PrimaryKeyList PrimaryKeyList { get; set; } = new PrimaryKeyList();
        public ForeignKeyList ForeignKeyList { get; set; } = new ForeignKeyList();
        public int PrimaryKeyQueryIndex { get; set; } = -1;
    }
}

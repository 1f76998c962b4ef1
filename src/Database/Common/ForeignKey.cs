/*
 * Holds a foreign key name as SourceKey and the primary key name it refers to as TargetKey.
 */
namespace Database.Common
{
    public class ForeignKey
    {
        public ForeignKey(string foreignKeyName, string primaryKeyName)
        {
            SourceKey = foreignKeyName;
            TargetKey = primaryKeyName;
        }

        public string SourceKey { get; set; }
        public string TargetKey { get; set; }
    }
}

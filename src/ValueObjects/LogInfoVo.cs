namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     Where the program keeps its data and log.
    /// </summary>
    public class LogInfoVo
    {
        public string DbDirectory { get; set; }
        public string LogStatements { get; set; }
    }
}

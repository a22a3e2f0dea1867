namespace MyOE.Utils
{
    /// <summary>
    /// A set of named string values (application parameters, item parameters).
    /// </summary>
    public interface IParameter
    {
        string this[string name] { get; set; }
    }
}

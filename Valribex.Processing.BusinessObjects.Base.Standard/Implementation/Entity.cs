namespace Valribex.Processing.BusinessObjects.Base.Standard.Implementation
{
    /// <summary>
    /// A name and value pair of text.
    /// </summary>
    public class Entity
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Shared.Common.RequestFeatures
{
    public class QueryStringParameters
    {
        /// <summary>Names of the navigation properties to load with the entity.</summary>
        public string[]? Includes { get; set; }
    }
}

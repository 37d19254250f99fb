namespace Shared.Interfaces
{
    /// <summary>One page of a query: the page's items and the count of all matches.</summary>
    public class PagedResult<T>
    {
        public int TotalItems { get; set; }
        public List<T> Items { get; set; } = [];
    }
}

// Stand-in for the scan terminal's API server: entry point.
namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ApiServerApp.Build(args).Run();
        }
    }
}

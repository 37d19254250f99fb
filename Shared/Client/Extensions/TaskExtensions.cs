namespace Shared.Client.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>Runs the task without waiting for it; a failure is written to the console instead of being lost.</summary>
        public static void AsFireAndForget(this Task task)
        {
            task.ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

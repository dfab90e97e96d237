// The backend replacement's start: `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`.
namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Backend.Build(args).Run();
		}
	}
}

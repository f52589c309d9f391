// PLACEHOLDER (issue 8)
namespace Album_Manager
{
	public class Registration
	{
		public static bool registered = false;
		public static void ReadRegistration() { }
		public static bool CheckIfAtConditionLimit() { return false; }
		public static void DisplayRegistrationInstructions() { }
	}
}

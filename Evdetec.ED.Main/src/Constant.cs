/*
 * String keys naming registration step outcomes: registration, validation and finish completed,
 * and validation failed.
 */
namespace Evdetec.ED.Main
{
    public static class Constant
	{
        public const string FinishStepCompleted = "FinishStepCompleted";
        public const string RegisterStepCompleted = "RegisterStepCompleted";
        public const string ValidationStepCompleted = "ValidationStepCompleted";
        public const string ValidationStepFailed = "ValidationStepFailed";
    }
}

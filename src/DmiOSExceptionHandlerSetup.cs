/// <summary>
/// Static entry point whose SetExceptionHandler call runs no statements.
/// </summary>
public static class DmiOSExceptionHandlerSetup
{
    public static void SetExceptionHandler()
    {

    }
}

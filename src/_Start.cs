/// <summary>
/// Starts the program by handing control straight to the game's main routine.
/// </summary>
internal static class _Start {
    private static void Main() {
        _SmallBasicProgram._Main();
    }
}

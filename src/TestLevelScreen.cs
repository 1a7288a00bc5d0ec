/*
 * Screen that initialises the debugger with the shared systems type on Awake.
 */
using Core.Debugging;
using UI;

public class TestLevelScreen : Screen
{
    protected override void Awake()
    {
        base.Awake();
        Debugger.Init(typeof(SharedSystems.Systems), null);
    }
}

/*
 * A disposable type whose Dispose does nothing.
 */
using System;

public class GameState : IDisposable
{
    public void Dispose()
    {
    }
}

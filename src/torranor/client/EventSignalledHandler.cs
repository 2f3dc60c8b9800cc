using System;
using SpecialFolder = System.Environment.SpecialFolder;
using Debug = System.Diagnostics.Debug;
using StackFrame = System.Diagnostics.StackFrame;
using System.Diagnostics;
using System.Resources;

namespace torranor.client
{
    /// <summary>
    /// Parameterless callback signature with no payload.
    /// </summary>
    public delegate void EventSignalledHandler();

}

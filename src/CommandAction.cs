/*
 * Wraps one ActionFunc so CommandActionChain can queue it; Execute forwards the context, parameter
 * and result slot to it unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace BraveLix
{
    [Guid("F1DDE6E0-8CC5-41c7-B062-301941C3A53F")]
    public class CommandAction
    {
        ActionFunc Func;

        public CommandAction(ActionFunc af)
        {
            Func = af;
        }

        public void Execute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            Func(context, parameter, out result);
        }
    }
}

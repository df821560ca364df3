/*
 * Splits a raw cheat command line from a network sender into a lowercase command word and a
 * parameter list using CarNetworkUtility.ParseCommandInput. It then passes both to the subclass's
 * protected ProcessCheatCommand overload and returns that overload's result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;

namespace CarCommands
{
    public abstract class Car : CarNetwork
    {
        protected abstract object ProcessCheatCommand(String command, List<String> commandParams, uLink.NetworkPlayer sender);

        public object ProcessCheatCommand(String commandString, uLink.NetworkPlayer sender)
        {
            String command = String.Empty;
            List<String> commandParams = null;

            CarNetworkUtility.ParseCommandInput(commandString, out command, out commandParams);

            //convert command string to lowercase
            command = command.ToLower();

            return ProcessCheatCommand(command, commandParams, sender);
        }

        /// <summary>
        /// Builds a log line such as "Command: boost, ParamCount: 2, Params: 1 2 ", which ends with
        /// a trailing space; sentParams must not be null.
        /// </summary>
        protected String GetCommandSummary(String sentCommand, List<String> sentParams)
        {
            String commandSummary = String.Format("Command: {0}, ParamCount: {1}", sentCommand, sentParams.Count);
            if (sentParams.Count > 0)
            {
                commandSummary += ", Params: ";
                foreach (String param in sentParams)
                {
                    commandSummary += param;
                    commandSummary += " ";
                }
            }

            return commandSummary;
        }
    }
}

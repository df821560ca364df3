using System;
using System.Collections.Generic;

namespace CarCommands
{
    public static class CarNetworkUtility
    {
        private const char SpaceChar = ' ';
        private const char TabChar = '\t';
        private const int IndexNotFound = -1;

        //tokenize the command string, assuming all params sent separated by at least one space
        public static void ParseCommandInput(String commandInput, out String command, out List<String> commandParams)
        {
            command = string.Empty;
            commandParams = new List<string>();

            char[] splitters = (new List<char>() { SpaceChar, TabChar }).ToArray();

            if (string.IsNullOrEmpty(commandInput))
            {
                return;
            }

            String lowerCaseCommand = commandInput.ToLower(); //lower case the entire command, we don't expect any significant case

            //skip any leading splitters
            int i = 0;
            // Leading spaces and tabs are skipped; reaching the end returns with no tokens.
            while (lowerCaseCommand[i] == SpaceChar || lowerCaseCommand[i] == TabChar)
            {
                i++;
                if (i == lowerCaseCommand.Length) //hit the end of the string without encountering anything else
                {
                    return;
                }
            }

            List<String> tokens = new List<String>();
            int end = 0;
            do
            {
                // Runs of separators are skipped, so repeated spaces make no empty tokens; "a
                // b\tc" gives "a", then "b" and "c".
                end = lowerCaseCommand.IndexOfAny(splitters, i); //find next splitter
                if (end != IndexNotFound)
                {
                    int length = end - i;
                    String token = lowerCaseCommand.Substring(i, length);
                    tokens.Add(token);

                    //move to next non-splitter character
                    i = end;
                    while (lowerCaseCommand[i] == SpaceChar || lowerCaseCommand[i] == TabChar)
                    {
                        i++;
                        if (i == lowerCaseCommand.Length) //hit the end of the string without encountering anything else
                        {
                            // Trailing whitespace ends the loop once i reaches the length.
                            break;
                        }
                    }
                }
                else
                {
                    // With no separator left, the rest of the string is the final token and the
                    // loop ends.
                    String token = lowerCaseCommand.Substring(i);
                    tokens.Add(token);
                }
            } while (end != IndexNotFound && i < lowerCaseCommand.Length);

            //store params
            if (tokens.Count > 0)
            {
                command = tokens[0];
                for (int tokenIndex = 1; tokenIndex < tokens.Count; tokenIndex++)
                {
                    commandParams.Add(tokens[tokenIndex]);
                }
            }
        }
    }
}

/*
 * Parses a command line (null: the program's own) into Parameters and finds switches by key,
 * ignoring case: "-log", "/LOG=x" and "-log=x" all have the key "log".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDALIO;

namespace Ralbevel.Commandline
{
    public class ParametersParser
    {
        private readonly List<Parameter> parameters;

        public ParametersParser(string commandLine)
        {
            parameters = new Tokenizer(commandLine ?? Environment.CommandLine).GetParameters().ToList();
        }

        public bool HasKey(string key)
        {
            return GetFirstParameterOrDefault(key) != null;
        }

        public bool HasKeyAndValue(string key)
        {
            Parameter parameter = GetFirstParameterOrDefault(key);
            return parameter != null && !string.IsNullOrEmpty(parameter.Value);
        }

        public Parameter GetFirstParameterOrDefault(string key)
        {
            return parameters.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}

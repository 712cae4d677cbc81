// Stand-in for the CS-Script library (CSScriptLibrary), which no registry here serves. It holds
// only what the article-export script dialog calls: the CodeDom engine, which compiles the code for
// real with the framework's C# compiler against the assemblies loaded in the program.
using System;
using System.CodeDom.Compiler;
using System.Linq;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public enum EvaluatorEngine
    {
        CodeDom
    }

    public static class CSScript
    {
        public static class EvaluatorConfig
        {
            public static EvaluatorEngine Engine { get; set; } = EvaluatorEngine.CodeDom;
        }

        public static class Evaluator
        {
            /// <summary>
            /// Compiles the code in memory and returns an instance of its first class. Compile
            /// errors throw a CompilerException whose Data["Errors"] holds the CompilerErrorCollection.
            /// </summary>
            public static object LoadCode(string code)
            {
                var parameter = new CompilerParameters { GenerateInMemory = true };
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                    .GroupBy(a => a.GetName().Name).Select(g => g.First()))
                {
                    parameter.ReferencedAssemblies.Add(assembly.Location);
                }

                using (var provider = new CSharpCodeProvider())
                {
                    CompilerResults ergebnis = provider.CompileAssemblyFromSource(parameter, code);
                    if (ergebnis.Errors.HasErrors)
                    {
                        var ex = new csscript.CompilerException(string.Join("\n", ergebnis.Errors.Cast<CompilerError>().Where(e => !e.IsWarning)));
                        ex.Data["Errors"] = ergebnis.Errors;
                        throw ex;
                    }
                    return Activator.CreateInstance(ergebnis.CompiledAssembly.GetTypes().First(t => t.IsClass && t.IsPublic));
                }
            }
        }
    }
}

namespace csscript
{
    public class CompilerException : ApplicationException
    {
        public CompilerException(string message) : base(message)
        {
        }
    }
}

/*
 * Command that runs fixed length and angle expressions through the string parser and writes each
 * input and its answer to the command line. For lengths it also writes the count of characters
 * parsed. RunCommand only calls the two helpers in turn and adds nothing to the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.Display;

namespace Commands.Commands.Developer.Galrivel
{
    [CommandStyle(Style.ScriptRunner)]
    public class TestParseNumber : Command
    {
        /// <summary>
        /// The registered name differs from the class name, so users run this command as
        /// TestParseExpr.
        /// </summary>
        public override string EnglishName
        {
            get { return "TestParseExpr"; }
        }

        void ParseLength(string expr)
        {
            StringParserSettings default_input_settings = new StringParserSettings();
            StringParserSettings parsed_input_settings = new StringParserSettings();
            Rhino.UnitSystem parsed_unit_system = UnitSystem.None;
            double answer = 0.0;
            // Parsing starts at index 0 with -1 as the first illegal index, and numbers with no
            // unit are read in inches, so "123.45" is taken as 123.45 inches.
            int num_parsed = StringParser.ParseLengthExpession(expr, 
                0, //first_char_index,
                -1, //first_illegal_char_index,
                default_input_settings, //default_input_settings,
                UnitSystem.Inches, // default_unit_system,
                out answer,
                ref parsed_input_settings,
                ref parsed_unit_system);

            RhinoApp.WriteLine("Parse Length - Input: {0}, Answer: {1}, Count parsed: {2}\n", expr, answer, num_parsed);
        }

        void ParseAngleRadians(string expr)
        {
            double answer = RhinoMath.UnsetValue;
            // The return value is not read, so only the answer is printed.
            StringParser.ParseAngleExpressionRadians(expr, out answer);
            RhinoApp.WriteLine("Parse Angle - Input: {0}, Answer: {1}\n", expr, answer);
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The inputs cover a plain number, feet and inches with a fraction, a metric unit, and
            // scientific notation with a unit.
            ParseLength("123.45");
            ParseLength("4'3-1/2\"");
            ParseLength("74.8mm");
            ParseLength("1e-4miles");
            
            // The angle inputs cover a named constant, a bare number, an explicit degree unit and
            // a function call.
            ParseAngleRadians("pi");
            ParseAngleRadians("1.57");
            ParseAngleRadians("45degrees");
            ParseAngleRadians("asin(0.707)");
            return Result.Success;
        }
    }
}

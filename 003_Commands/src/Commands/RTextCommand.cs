/*
 * Registers the Text command, passing false to the shared base constructor.
 */
using Rhino.UI;

namespace Commands.Commands
{
    public class RTextCommand: RTextBaseCommand
    {
        public RTextCommand() : base(false)
        {
        }

        public override string EnglishName => LOC.COMMANDNAME("Text");
    }
}

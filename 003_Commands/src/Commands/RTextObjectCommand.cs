/*
 * Registers the TextObject command, passing true to the shared base constructor.
 */
using Rhino.UI;

namespace Commands.Commands
{
    public class RTextObjectCommand: RTextBaseCommand
    {
        public RTextObjectCommand() : base(true)
        {
        }

        public override string EnglishName => LOC.COMMANDNAME("TextObject");
    }
}

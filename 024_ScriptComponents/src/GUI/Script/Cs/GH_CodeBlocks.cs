/*
 * A list of code blocks that turns text into one block per line, flattens blocks into parallel
 * line and flag arrays, finds editable blocks by their position among editable ones, and merges
 * adjacent blocks that share a ReadOnly flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GUI.Script.Cs
{
    public class GH_CodeBlocks : List<GH_CodeBlock>
    {
    public void Add(string line, bool @readonly)
    {
      // A trailing newline adds no empty block, because the split loop stops once n reaches the
      // length: "a", newline, "b", newline yields blocks "a" and "b".
      List<string> mylines=StringSplit(Environment.NewLine,line);

      if(mylines == null){
        Add(new GH_CodeBlock(string.Empty,@readonly));
        return;
      }

      if(mylines.Count < 2){
        Add(new GH_CodeBlock(mylines[0],@readonly));
        return;
      }

      foreach(string text in mylines)
        Add(new GH_CodeBlock(text,@readonly));
    }
    public void Add(IEnumerable<string> lines, bool @readonly)
    {
      Add(new GH_CodeBlock(lines,@readonly));
    }

    public void GetAllLines(ref string[] lines, ref bool[] @readonly)
    {
      List<string> myLines=new List<string>();
      List<bool> readonlys=new List<bool>();

      // Each line is paired with its block's flag, so both arrays have the same length and their
      // indices match.
      for(int b=0;b<=Count-1;b++){
        foreach(string line in this[b].Lines){
          myLines.Add(line);
          readonlys.Add(this[b].ReadOnly);
        }
      }

      lines=myLines.ToArray();
      @readonly=readonlys.ToArray();
    }

    /// <summary>
    /// index counts only blocks whose ReadOnly is false. With blocks [read-only, A, read-only, B],
    /// index 1 returns B, and an index past the last editable block returns null.
    /// </summary>
    public GH_CodeBlock GetMutableCodeBlock(int index)
    {
      int n=-1;
      for(int b=0;b<=Count-1;b++){
        if(!this[b].ReadOnly){
          n++;
          if(n == index)
            return this[b];
          else if(n > index)
            return null;
        }
      }
      return null;
    }

    public static List<string> StringSplit(string delim, string stream)
    {
      int n=0;int m;
      List<string> list=new List<string>();

      do{
        m=stream.IndexOf(delim,n);
        if(m < 0){
          list.Add(stream.Substring(n));
          break;
        }
        list.Add(stream.Substring(n,m-n));
        n=m + delim.Length;
      }while(n < stream.Length);

      return list;
    }

    /// <summary>
    /// Adjacent blocks with the same flag are combined, keeping their lines in order, and the
    /// method returns the number of blocks removed: [RO, RO, editable, RO] becomes three blocks and
    /// returns 1.
    /// </summary>
    public int MergeConsecutiveBlocks()
    {
      int countBefore=Count;

      List<GH_CodeBlock> codeBlocks=new List<GH_CodeBlock>(this);
      Clear();

      GH_CodeBlock codeBlock=null;
      for(int b=0;b<=codeBlocks.Count-1;b++){
        if(codeBlock == null || codeBlock.ReadOnly != codeBlocks[b].ReadOnly){
          codeBlock=new GH_CodeBlock();
          codeBlock.ReadOnly=codeBlocks[b].ReadOnly;
          Add(codeBlock);
        }
        codeBlock.AddLines(codeBlocks[b].Lines);
      }

      return countBefore-Count;
    }
  }
}

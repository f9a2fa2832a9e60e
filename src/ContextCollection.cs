using System;
using System.Collections.Generic;

namespace BraveLix
{
  /// <summary>
  /// Provides a collection of command contexts.
  /// </summary>
  internal class ContextCollection : IDisposable
  {
    /// <summary>
    /// Set to null by Dispose, so using any member afterwards throws.
    /// </summary>
    private List<CommandContext> Collection = new List<CommandContext>();

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ContextCollection()
    {
    }

    /// <summary>
    /// Adds object to the list.
    /// </summary>
    /// <param name="context">Object to be added.</param>
    public void Add(CommandContext context)
    {
      Collection.Add(context);
    }

    /// <summary>
    /// Returns a value indicating whether the list contains specified object.
    /// </summary>
    /// <param name="path">Document's path.</param>
    /// <returns>True if collection contains specified object.</returns>
    public bool Contains(string path)
    {
      // Paths are matched without regard to case; a null path throws here.
      string temp = path.ToUpper();
      foreach (CommandContext v in Collection)
      {
        // A context whose DocumentPath is null makes this comparison throw.
        if (v.DocumentPath.ToUpper() == temp)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Finds the command context with given document path.
    /// </summary>
    /// <param name="path">Document's path.</param>
    /// <returns>Command context if found, otherwise null.</returns>
    public CommandContext Find(string path)
    {
      string temp = path.ToUpper();
      foreach (CommandContext v in Collection)
      {
        if (v.DocumentPath.ToUpper() == temp)
          return v;
      }
      return null;
    }
    
    /// <summary>
    /// Returns a value indicating whether the list contains specified object.
    /// </summary>
    /// <param name="context">Command context.</param>
    /// <returns>True if collection contains specified object.</returns>
    public bool Contains(CommandContext context)
    {
      // This overload matches by reference equality, not by path, unless CommandContext overrides
      // Equals.
      return Collection.Contains(context);
    }

    /// <summary>
    /// Call it to dispose instance.
    /// </summary>
    public void Dispose()
    {
      if (Collection != null)
      {
        // Disposes every stored context, so the collection owns them; Dispose may safely be called
        // again.
        foreach (CommandContext v in Collection)
        {
          if (v != null)
            v.Dispose();
        }
        Collection = null;
      }
      GC.SuppressFinalize(this);
    }
  }
}

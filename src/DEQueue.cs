using System.Collections.Generic;

/// <summary>
/// A double-ended queue: items are added and taken at either end and walked front to back.
/// </summary>
public class DEQueue<T> : LinkedList<T>
{
}

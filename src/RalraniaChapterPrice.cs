using System;

/// <summary>
/// Ticket prices of a chapter: the first play, and any play after it.
/// </summary>
[Serializable]
public class RalraniaChapterPrice
{
    public uint FirstPlayTicketPrice;
    public uint ReplayTicketPrice;
}

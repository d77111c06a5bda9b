/*
 * Serializable pair of an episode number and a chapter number.
 */
using System;

[Serializable]
public class NextChapterInfo {
	public int EpisodeNumber;
	public int ChapterNumber;
}

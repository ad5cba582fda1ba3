/*
 * SQLite row for one question, keyed by QID. It carries the zone and district numbers, its Arrange
 * value, XML body, type, version and resource size.
 */
using System;
using CleverKid;
using SQLite;


public class Question
{

    [PrimaryKey]
    public int QID { get; set; }

    public int DID { get; set; }

    public int ZID { get; set; }

    public string OriginalID { get; set; }

    public int Arrange { get; set; }

    public string XML { get; set; }

    public QuestionType Type { get; set; }

    public int Version { get; set; }

    public string ResourcesSize { get; set; }




}

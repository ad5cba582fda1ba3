/*
 * Turns question descriptions written as XML into typed question objects and collects the names of
 * every picture and sound each question uses. ParseXML reads the root Question element and maps
 * its QType letter to a question type through getType. It then fills the matching subclass from
 * attributes of the root and its child elements. While filling, each resource name is recorded
 * once in Pictures or Voices with a null value, so the full set of assets a question needs is
 * known as soon as parsing ends. ParseResourcesSizeXML separately reads a size list into a
 * name-to-byte-count map, and question types without a branch come back as null.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using UnityEngine.Networking;
using System.Net.Http;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds the state every question kind shares: the resource maps, the identifiers and the three
/// question-level sounds. Each concrete subclass adds its own layout data and must implement
/// finalize.
/// </summary>
public abstract class QuestionBase
{
    /// <summary>
    /// Keyed by picture resource name. Values stay null after parsing, because AddPictures only
    /// reserves the key; a null entry means no sprite has been supplied for that name yet.
    /// </summary>
    public Dictionary<string, Sprite> Pictures = new Dictionary<string, Sprite>();
    /// <summary>
    /// Uses the same scheme as Pictures for audio clips: the key is the sound resource name and
    /// parsing leaves the value null.
    /// </summary>
    public Dictionary<string, AudioClip> Voices = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Maps a resource name to a size in bytes. ParseResourcesSizeXML returns a map of the same
    /// shape, but nothing in this class fills this field.
    /// </summary>
    public Dictionary<string, long> FileSizes = new Dictionary<string, long>();
    public string info;

    /// <summary>
    /// ParseXML does not set this numeric id; it only copies the text id into OriginalQID.
    /// </summary>
    public int QID;
    /// <summary>
    /// The QID attribute text exactly as written in the XML, kept as a string with no numeric
    /// conversion.
    /// </summary>
    public string OriginalQID;
    public CleverKid.QuestionType Type;

    /// <summary>
    /// These are built from the QSoundID, QTrueAnswerSoundID and QWrongAnswerSoundID attributes.
    /// Types G and H never set WrongAnswer, and types Q and Z set neither answer sound, so these
    /// fields may stay null.
    /// </summary>
    public CleverKid.MetaVoice QuestionSound;
    public CleverKid.MetaVoice TrueAnswer;
    public CleverKid.MetaVoice WrongAnswer;

    /// <summary>
    /// Each subclass implements this hook; nothing in this class calls it.
    /// </summary>
    public abstract void finalize();
    /// <summary>
    /// Reserves a picture name with a null sprite. A name that is already present is skipped, so a
    /// picture used by several elements ends up as one key; for example, the same PictureID on
    /// three buttons gives one entry. Without the ContainsKey check, Dictionary.Add would throw on
    /// the repeated key.
    /// </summary>
    public void AddPictures(string name)
    {
        if(!Pictures.ContainsKey(name))
        {
            Pictures.Add(name, null);
        }
    }
    /// <summary>
    /// Works like AddPictures, including the duplicate check, but registers the name in Voices.
    /// </summary>
    public void AddVoices(string name)
    {
        if (!Voices.ContainsKey(name))
        {
            Voices.Add(name, null);
        }

    }

    /// <summary>
    /// Builds one question object from an XML document. The root must be named Question; otherwise
    /// Element returns null and reading QType throws NullReferenceException. Any required attribute
    /// that is absent also throws NullReferenceException through .Value, and a number or bool that
    /// does not parse throws FormatException. One bad attribute therefore aborts the whole question
    /// instead of skipping an element. The method returns null for QType letters whose type has no
    /// branch below.
    /// </summary>
    public static QuestionBase ParseXML(string xml)
    {
        XElement el = XDocument.Parse(xml).Element("Question");

        // getType maps the single letter. An unmatched letter yields Unknown, which matches no
        // case and ends in the null return.
        CleverKid.QuestionType type = getType(el.Attribute("QType").Value);
        switch (type)
        {
            // Type A is a flat list of clickable elements. Every child element of the root is read
            // as a TypeAElement, whatever its tag name, so each child must carry all the
            // attributes read below.
            case CleverKid.QuestionType.TypeA:
                {
                    QuestionTypeA obj = new QuestionTypeA();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeA;
                    // Each sound id is used twice: once to build the MetaVoice reference and once
                    // to register the name in Voices. Registering it is what puts the clip in the
                    // set of resources the question needs.
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);


                    // Each child adds its main picture and its click picture to Pictures and its
                    // click sound to Voices; repeated names collapse to one key.
                    foreach (XElement el2 in el.Elements())
                    {
                        QuestionTypeA.TypeAElement objE = new QuestionTypeA.TypeAElement();

                        // The same attribute value feeds both the element's sprite reference and
                        // the question's picture list, so both always refer to the same name.
                        objE.Picture = new CleverKid.MetaSprite(el2.Attribute("PictureID").Value);
                        obj.AddPictures(el2.Attribute("PictureID").Value);
                        // Positions are read with the invariant culture, so "1.5" means the same on a
                        // device whose locale writes a comma as the decimal separator.
                        objE.Position = new Vector2(float.Parse(el2.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(el2.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        // bool.Parse accepts only the text true or false, in any letter case.
                        // Values such as 1 or yes throw FormatException.
                        objE.IsButton = bool.Parse(el2.Attribute("IsButton").Value);
                        objE.IsAnswer = bool.Parse(el2.Attribute("IsAnswer").Value);
                        objE.OnClickSound = new CleverKid.MetaVoice(el2.Attribute("OnClickSound").Value);
                        obj.AddVoices(el2.Attribute("OnClickSound").Value);
                        objE.OnClickPicture = new CleverKid.MetaSprite(el2.Attribute("OnClickPicture").Value);
                        obj.AddPictures(el2.Attribute("OnClickPicture").Value);
                        // The animation id is stored as a plain number with no range check.
                        objE.OnClickAnimation = int.Parse(el2.Attribute("OnClickAnimation").Value);

                        obj.Elements.Add(objE);
                    }
                    return obj;
                }
            // In type B, each element carries its own ElementID and a DestinationElementID that
            // points at another element's id. Both are stored without checking that the target id
            // exists among the children.
            case CleverKid.QuestionType.TypeB:
                {
                    QuestionTypeB obj = new QuestionTypeB();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeB;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);

                    // Every child is taken as an element regardless of its tag, as in type A.
                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeB.TypeBElement objE = new QuestionTypeB.TypeBElement();
                        objE.ElementID = int.Parse(e.Attribute("ElementID").Value);
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        // The XML attribute is named OnSelectPicture, while the field it fills is
                        // OnSelectedPicture.
                        objE.OnSelectedPicture = new CleverKid.MetaSprite(e.Attribute("OnSelectPicture").Value);
                        obj.AddPictures(e.Attribute("OnSelectPicture").Value);
                        objE.DestinationElementID = int.Parse(e.Attribute("DestinationElementID").Value);
                        obj.Elements.Add(objE);
                    }
                    return obj;
                }
            // Type C extends type A's element fields with an AnswerIndex and with separate
            // animations for a correct click and a wrong click.
            case CleverKid.QuestionType.TypeC:
                {
                    QuestionTypeC obj = new QuestionTypeC();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeC;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);

                    foreach (XElement el2 in el.Elements())
                    {
                        QuestionTypeC.TypeCElement objE = new QuestionTypeC.TypeCElement();

                        objE.Picture = new CleverKid.MetaSprite(el2.Attribute("PictureID").Value);
                        obj.AddPictures(el2.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(el2.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(el2.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.IsButton = bool.Parse(el2.Attribute("IsButton").Value);
                        objE.IsAnswer = bool.Parse(el2.Attribute("IsAnswer").Value);
                        // AnswerIndex is read for every element, button or not, so each child
                        // needs the attribute.
                        objE.AnswerIndex = int.Parse(el2.Attribute("AnswerIndex").Value);
                        objE.OnClickSound = new CleverKid.MetaVoice(el2.Attribute("OnClickSound").Value);
                        obj.AddVoices(el2.Attribute("OnClickSound").Value);
                        objE.OnClickPicture = new CleverKid.MetaSprite(el2.Attribute("OnClickPicture").Value);
                        obj.AddPictures(el2.Attribute("OnClickPicture").Value);
                        objE.OnTrueClickAnimation = int.Parse(el2.Attribute("OnTrueClickAnimation").Value);
                        objE.OnWrongClickAnimation = int.Parse(el2.Attribute("OnWrongClickAnimation").Value);

                        obj.Elements.Add(objE);
                    }
                    return obj;
                }

            // Type F elements have an IsButton flag and a TrueState number but no per-element
            // sounds or click pictures.
            case CleverKid.QuestionType.TypeF:
                {
                    QuestionTypeF obj = new QuestionTypeF();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeF;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);

                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeF.TypeFElement objE = new QuestionTypeF.TypeFElement();
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.IsButton = bool.Parse(e.Attribute("IsButton").Value);
                        // TrueState is stored as a number with no range check.
                        objE.TrueState = int.Parse(e.Attribute("TrueState").Value);
                        obj.Elements.Add(objE);
                    }
                    return obj;
                }

            // Type G reads one picture and three sounds from the first child named Element. It
            // then reads any number of PathElement children, each holding PointElement children.
            // Unlike most branches, this one selects children by tag name, so other tags are
            // ignored. No WrongAnswer sound is read.
            case CleverKid.QuestionType.TypeG:
                {
                    QuestionTypeG obj = new QuestionTypeG();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeG;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);

                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);

                    // el.Element returns the first child named Element; if there is none, this
                    // throws NullReferenceException. The lookup is repeated for each attribute
                    // rather than stored once.
                    obj.Picture = new CleverKid.MetaSprite(el.Element("Element").Attribute("PictureID").Value);
                    obj.AddPictures(el.Element("Element").Attribute("PictureID").Value);
                    // The picture position is optional, and both PicturePositionX and
                    // PicturePositionY must be present for it to be used. If either is missing,
                    // the picture gets (0,0); for example, X set to 10 with no Y gives
                    // Vector2.zero, not (10,0).
                    if (el.Element("Element").Attribute("PicturePositionX") != null && el.Element("Element").Attribute("PicturePositionY") != null)
                    {
                        obj.PicturePosition = new Vector2(float.Parse(el.Element("Element").Attribute("PicturePositionX").Value, CultureInfo.InvariantCulture), float.Parse(el.Element("Element").Attribute("PicturePositionY").Value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        obj.PicturePosition = Vector2.zero;
                    }
                    obj.OnTruePointHitSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnTruePointHitSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnTruePointHitSound").Value);
                    obj.OnWrongPointHitSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnWrongPointHitSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnWrongPointHitSound").Value);
                    obj.OnPathFinishedSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnPathFinishedSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnPathFinishedSound").Value);


                    // Paths are added in document order. PathIndex comes from PathID and is not
                    // checked against the list position or for uniqueness.
                    foreach (XElement e in el.Elements("PathElement"))
                    {
                        QuestionTypeG.TypeGPathElement objP = new QuestionTypeG.TypeGPathElement();
                        objP.PathIndex = int.Parse(e.Attribute("PathID").Value);
                        objP.TruePathPicture = new CleverKid.MetaSprite(e.Attribute("TruePathPictureID").Value);
                        obj.AddPictures(e.Attribute("TruePathPictureID").Value);
                        objP.PathPosition = new Vector2(float.Parse(e.Attribute("PathPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PathPositionY").Value, CultureInfo.InvariantCulture));

                        objP.OnFinishedPicture = new CleverKid.MetaSprite(e.Attribute("OnFinishedPicture").Value);
                        obj.AddPictures(e.Attribute("OnFinishedPicture").Value);
                        // The finished position is read from OnFinishedPositionX and
                        // OnFinishedPositionY, names that differ from the FinishedPosition field.
                        objP.FinishedPosition = new Vector2(float.Parse(e.Attribute("OnFinishedPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("OnFinishedPositionY").Value, CultureInfo.InvariantCulture));
                        // Points within a path also keep document order, and each keeps its own
                        // PointID as given.
                        foreach (XElement pe in e.Elements("PointElement"))
                        {
                            QuestionTypeG.TypeGPointElement objPe = new QuestionTypeG.TypeGPointElement();
                            objPe.PointIndex = int.Parse(pe.Attribute("PointID").Value);
                            objPe.Picture = new CleverKid.MetaSprite(pe.Attribute("PictureID").Value);
                            obj.AddPictures(pe.Attribute("PictureID").Value);
                            objPe.Position = new Vector2(float.Parse(pe.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(pe.Attribute("PositionY").Value, CultureInfo.InvariantCulture));

                            objP.Points.Add(objPe);
                        }
                        obj.Pathes.Add(objP);
                    }
                    return obj;
                }

            // In type H, each element's ElementID attribute becomes its CurrentPosition and is
            // stored next to TruePosition from the XML. No WrongAnswer sound is read.
            case CleverKid.QuestionType.TypeH:
                {
                    QuestionTypeH obj = new QuestionTypeH();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeH;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeH.TypeHElement objE = new QuestionTypeH.TypeHElement();
                        objE.CurrentPosition = int.Parse(e.Attribute("ElementID").Value);
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.IsButton = bool.Parse(e.Attribute("IsButton").Value);
                        objE.TruePosition = int.Parse(e.Attribute("TruePosition").Value);
                        obj.Elements.Add(objE);
                    }

                    return obj;
                }

            case CleverKid.QuestionType.TypeI:
                {
                    QuestionTypeI obj = new QuestionTypeI();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeI;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);

                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeI.TypeIElement objE = new QuestionTypeI.TypeIElement();
                        objE.ElementID = int.Parse(e.Attribute("ElementID").Value);
                        // This per-element Type is a plain int from the XML and is separate from
                        // the question's own Type field.
                        objE.Type = int.Parse(e.Attribute("Type").Value);
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.FinalPosition = new Vector2(float.Parse(e.Attribute("FinalPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("FinalPositionY").Value, CultureInfo.InvariantCulture));

                        objE.OnTrueDragSound = new CleverKid.MetaVoice(e.Attribute("OnTrueDragSound").Value);
                        obj.AddVoices(e.Attribute("OnTrueDragSound").Value);
                        objE.OnWrongDragSound = new CleverKid.MetaVoice(e.Attribute("OnWrongDragSound").Value);
                        obj.AddVoices(e.Attribute("OnWrongDragSound").Value);

                        objE.OnTrueDragAnimation = int.Parse(e.Attribute("OnTrueDragAnimation").Value);
                        objE.OnWrongDragAnimation = int.Parse(e.Attribute("OnWrongDragAnimation").Value);
                        objE.DropableElementID = int.Parse(e.Attribute("DropableElementID").Value);
                        obj.Elements.Add(objE);
                    }

                    return obj;
                }

            // Type L elements carry type A's fields except IsAnswer. The question also gets an
            // AnswerCount that is read from its children.
            case CleverKid.QuestionType.TypeL:
                {
                    QuestionTypeL obj = new QuestionTypeL();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeL;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);
                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeL.TypeLElement objE = new QuestionTypeL.TypeLElement();

                        // AnswerCount belongs to the question but is read from every child, so
                        // each child overwrites it and the last child's value remains. For
                        // example, children carrying 2, 2 and 3 leave the question with 3. Every
                        // child must still carry the attribute, or parsing throws.
                        obj.AnswerCount = int.Parse(e.Attribute("AnswerCount").Value);

                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.IsButton = bool.Parse(e.Attribute("IsButton").Value);
                        objE.OnClickSound = new CleverKid.MetaVoice(e.Attribute("OnClickSound").Value);
                        obj.AddVoices(e.Attribute("OnClickSound").Value);
                        objE.OnClickPicture = new CleverKid.MetaSprite(e.Attribute("OnClickPicture").Value);
                        obj.AddPictures(e.Attribute("OnClickPicture").Value);
                        objE.OnClickAnimation = int.Parse(e.Attribute("OnClickAnimation").Value);
                        obj.Elements.Add(objE);
                    }
                    return obj;
                }

            // Types N and P break out of the switch, so ParseXML returns null for them even though
            // getType recognizes their letters. Callers must handle a null question.
            case CleverKid.QuestionType.TypeN:
                {
                    break;
                }

            case CleverKid.QuestionType.TypeO:
                {
                    QuestionTypeO obj = new QuestionTypeO();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeO;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.WrongAnswer = new CleverKid.MetaVoice(el.Attribute("QWrongAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QWrongAnswerSoundID").Value);

                    // Type O tells its children apart by tag name: Answer, Input, and any other
                    // tag, which is read as a display element.
                    foreach (XElement e in el.Elements())
                    {
                        if (e.Name == "Answer")
                        {
                            // AnswerValue is kept as raw text, and if several Answer children
                            // exist the last one wins. An Answer child registers no resources.
                            obj.AnswerValue = e.Attribute("Value").Value;
                        }
                        else if (e.Name == "Input")
                        {
                            // An Input child fills the existing InputObject rather than adding to
                            // Elements, so a second Input child would overwrite the first.
                            obj.InputObject.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                            obj.AddPictures(e.Attribute("PictureID").Value);
                            obj.InputObject.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                            continue;
                        }
                        else
                        {
                            QuestionTypeO.ElementOType objE = new QuestionTypeO.ElementOType();
                            objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                            obj.AddPictures(e.Attribute("PictureID").Value);
                            objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                            obj.Elements.Add(objE);
                        }
                    }
                    return obj;
                }

            case CleverKid.QuestionType.TypeP:
                {
                    break;
                }

            // Type Q reads the same element fields as type A. At question level it reads only the
            // question sound, so TrueAnswer and WrongAnswer stay unset.
            case CleverKid.QuestionType.TypeQ:
                {
                    QuestionTypeQ obj = new QuestionTypeQ();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeQ;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);

                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeQ.TypeQElement objE = new QuestionTypeQ.TypeQElement();
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.Position = new Vector2(float.Parse(e.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PositionY").Value, CultureInfo.InvariantCulture));
                        objE.IsButton = bool.Parse(e.Attribute("IsButton").Value);
                        objE.IsAnswer = bool.Parse(e.Attribute("IsAnswer").Value);
                        objE.OnClickSound = new CleverKid.MetaVoice(e.Attribute("OnClickSound").Value);
                        obj.AddVoices(e.Attribute("OnClickSound").Value);
                        objE.OnClickPicture = new CleverKid.MetaSprite(e.Attribute("OnClickPicture").Value);
                        obj.AddPictures(e.Attribute("OnClickPicture").Value);
                        objE.OnClickAnimation = int.Parse(e.Attribute("OnClickAnimation").Value);

                        obj.Elements.Add(objE);
                    }
                    return obj;
                }

            // Type R uses the same structure and attribute names as type G but fills the
            // R-specific classes, with the same optional picture position and no WrongAnswer.
            case CleverKid.QuestionType.TypeR:
                {
                    QuestionTypeR obj = new QuestionTypeR();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeR;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);
                    obj.TrueAnswer = new CleverKid.MetaVoice(el.Attribute("QTrueAnswerSoundID").Value);
                    obj.AddVoices(el.Attribute("QTrueAnswerSoundID").Value);

                    obj.Picture = new CleverKid.MetaSprite(el.Element("Element").Attribute("PictureID").Value);
                    obj.AddPictures(el.Element("Element").Attribute("PictureID").Value);
                    if (el.Element("Element").Attribute("PicturePositionX") != null && el.Element("Element").Attribute("PicturePositionY") != null)
                    {
                        obj.PicturePosition = new Vector2(float.Parse(el.Element("Element").Attribute("PicturePositionX").Value, CultureInfo.InvariantCulture), float.Parse(el.Element("Element").Attribute("PicturePositionY").Value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        obj.PicturePosition = Vector2.zero;
                    }
                    obj.OnTruePointHitSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnTruePointHitSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnTruePointHitSound").Value);
                    obj.OnWrongPointHitSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnWrongPointHitSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnWrongPointHitSound").Value);
                    obj.OnPathFinishedSound = new CleverKid.MetaVoice(el.Element("Element").Attribute("OnPathFinishedSound").Value);
                    obj.AddVoices(el.Element("Element").Attribute("OnPathFinishedSound").Value);

                    // Only PathElement children are read here; the Element child above supplies
                    // the shared picture and sounds.
                    foreach (XElement e in el.Elements("PathElement"))
                    {
                        QuestionTypeR.TypeRPathElement objP = new QuestionTypeR.TypeRPathElement();
                        objP.PathIndex = int.Parse(e.Attribute("PathID").Value);
                        objP.TruePathPicture = new CleverKid.MetaSprite(e.Attribute("TruePathPictureID").Value);
                        obj.AddPictures(e.Attribute("TruePathPictureID").Value);
                        objP.PathPosition = new Vector2(float.Parse(e.Attribute("PathPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PathPositionY").Value, CultureInfo.InvariantCulture));

                        objP.OnFinishedPicture = new CleverKid.MetaSprite(e.Attribute("OnFinishedPicture").Value);
                        obj.AddPictures(e.Attribute("OnFinishedPicture").Value);
                        objP.FinishedPosition = new Vector2(float.Parse(e.Attribute("OnFinishedPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("OnFinishedPositionY").Value, CultureInfo.InvariantCulture));
                        foreach (XElement pe in e.Elements("PointElement"))
                        {
                            QuestionTypeR.TypeRPointElement objPe = new QuestionTypeR.TypeRPointElement();
                            objPe.PointIndex = int.Parse(pe.Attribute("PointID").Value);
                            objPe.Picture = new CleverKid.MetaSprite(pe.Attribute("PictureID").Value);
                            obj.AddPictures(pe.Attribute("PictureID").Value);
                            objPe.Position = new Vector2(float.Parse(pe.Attribute("PositionX").Value, CultureInfo.InvariantCulture), float.Parse(pe.Attribute("PositionY").Value, CultureInfo.InvariantCulture));

                            objP.Points.Add(objPe);
                        }
                        obj.Pathes.Add(objP);
                    }
                    return obj;
                }

            // Type Z reads only the question sound at question level and keeps a single element
            // slot.
            case CleverKid.QuestionType.TypeZ:
                {
                    QuestionTypeZ obj = new QuestionTypeZ();
                    obj.OriginalQID = el.Attribute("QID").Value;

                    obj.Type = CleverKid.QuestionType.TypeZ;
                    obj.QuestionSound = new CleverKid.MetaVoice(el.Attribute("QSoundID").Value);
                    obj.AddVoices(el.Attribute("QSoundID").Value);

                    // Every child must carry all the picture and button attributes, even though
                    // only the last child is kept.
                    foreach (XElement e in el.Elements())
                    {
                        QuestionTypeZ.TypeZElement objE = new QuestionTypeZ.TypeZElement();
                        objE.Picture = new CleverKid.MetaSprite(e.Attribute("PictureID").Value);
                        obj.AddPictures(e.Attribute("PictureID").Value);
                        objE.PicturePosition = new Vector2(float.Parse(e.Attribute("PicturePositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("PicturePositionY").Value, CultureInfo.InvariantCulture));
                        objE.ButtonPicture = new CleverKid.MetaSprite(e.Attribute("ButtonPictureID").Value);
                        obj.AddPictures(e.Attribute("ButtonPictureID").Value);
                        objE.ButtonPicturePosition = new Vector2(float.Parse(e.Attribute("ButtonPositionX").Value, CultureInfo.InvariantCulture), float.Parse(e.Attribute("ButtonPositionY").Value, CultureInfo.InvariantCulture));
                        // OnClickLink is stored as raw text and is not registered in Pictures or
                        // Voices.
                        objE.OnClickLink = e.Attribute("OnClickLink").Value;

                        // Each child replaces obj.element, so only the last child survives. With
                        // no children, element is never assigned in this method.
                        obj.element = objE;
                    }
                    return obj;
                }
        }

        // This is reached for Unknown and for the recognized types that have no branch or only
        // break: D, E, M, N and P.
        return null;
    }

    /// <summary>
    /// Reads a ResourcesSize document, in which each child element has a name and a size attribute,
    /// and returns them as a name-to-size map. Child tag names are not checked. An empty root gives
    /// an empty map. A missing name or size attribute throws NullReferenceException; a size that is
    /// not a whole number throws FormatException, and one beyond long range throws
    /// OverflowException.
    /// </summary>
    public static Dictionary<string, long> ParseResourcesSizeXML(string xml)
    {
        Dictionary<string, long> result = new Dictionary<string, long>();

        XElement el = XDocument.Parse(xml).Element("ResourcesSize");

        foreach(XElement element in el.Elements())
        {
            // This check keeps the first occurrence of a name and ignores later ones; for example,
            // entries a=100 then a=250 give a mapped to 100. Without it, Add would throw
            // ArgumentException on the repeated name.
            if(!result.ContainsKey(element.Attribute("name").Value))
            {
                result.Add(element.Attribute("name").Value, long.Parse(element.Attribute("size").Value));
            }
        }

        return result;
    }


    /// <summary>
    /// Maps the QType attribute text to the enum by an exact, case-sensitive match on a single
    /// letter. Text such as a, " A" or AB therefore falls through to Unknown. J, K and every letter
    /// not listed have no mapping.
    /// </summary>
    private static CleverKid.QuestionType getType(string typeAtt)
    {
        switch(typeAtt)
        {
            case "A":
                {
                    return CleverKid.QuestionType.TypeA;
                }
            case "B":
                {
                    return CleverKid.QuestionType.TypeB;
                }
            case "C":
                {
                    return CleverKid.QuestionType.TypeC;
                }
            case "D":
                {
                    return CleverKid.QuestionType.TypeD;
                }
            case "E":
                {
                    return CleverKid.QuestionType.TypeE;
                }
            case "F":
                {
                    return CleverKid.QuestionType.TypeF;
                }
            case "G":
                {
                    return CleverKid.QuestionType.TypeG;
                }
            case "H":
                {
                    return CleverKid.QuestionType.TypeH;
                }
            case "I":
                {
                    return CleverKid.QuestionType.TypeI;
                }

            case "L":
                {
                    return CleverKid.QuestionType.TypeL;
                }

            case "M":
                {
                    return CleverKid.QuestionType.TypeM;
                }

            case "N":
                {
                    return CleverKid.QuestionType.TypeN;
                }

            case "O":
                {
                    return CleverKid.QuestionType.TypeO;
                }
            case "P":
                {
                    return CleverKid.QuestionType.TypeP;
                }
            case "Q":
                {
                    return CleverKid.QuestionType.TypeQ;
                }
            case "R":
                {
                    return CleverKid.QuestionType.TypeR;
                }
            case "Z":
                {
                    return CleverKid.QuestionType.TypeZ;
                }
        }
        // Unknown matches no case in ParseXML, so such questions parse to null.
        return CleverKid.QuestionType.Unknown;
            
    }


}

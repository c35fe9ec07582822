/*
 * Adds horizontal spacing between characters of a UI Text, with each character moved by
 * _textSpacing times its position in its line. Splitting the text on '\n' gives the lines, and
 * every character, including each line's newline, is taken to use six stream vertices (two
 * triangles) but four quad vertices in the VertexHelper. The last line has no newline, so it gets
 * one less character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing=1;
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }
        Text _txt = GetComponent<Text>();

        if (_txt == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);
        string[] _text = _txt.text.Split('\n');
        Line[] _lines = new Line[_text.Length];
        for (int i = 0; i < _lines.Length; i++)
        {
            if (i == 0)
            {
                _lines[i] = new Line(0, _text[i].Length + 1);
            }
            else if (i > 0 && i < _lines.Length - 1)
            {
                _lines[i] = new Line(_lines[i - 1].EndVertexIndex + 1, _text[i].Length + 1);
            }
            // 空白结尾行数较少
            else
            {
                _lines[i] = new Line(_lines[i - 1].EndVertexIndex + 1, _text[i].Length);
            }
        }

        UIVertex vt;
        for (int i = 0; i < _lines.Length; i++)
        {
            // Starting six vertices in leaves each line's first character in place. The third
            // character (offset 12 to 17) moves by 2×_textSpacing.
            for (int j = _lines[i].StartVertexIndex + 6; j <= _lines[i].EndVertexIndex; j++)
            {
                // Indices outside the vertex stream are skipped.
                if (j >= 0 && j < vertexList.Count)
                {
                    vt = vertexList[j];
                    vt.position += new Vector3(_textSpacing * ((j - _lines[i].StartVertexIndex) / 6), 0, 0);
                    vertexList[j] = vt;
                    // Stream vertices 0, 1, 2 and 4 of each character map to quad vertices 0 to 3.
                    // Stream vertices 3 and 5 repeat quad vertices 2 and 0, so they are not
                    // written. For example, j = 10 writes quad index 1×4+4−1 = 7.
                    if (j % 6 <= 2)
                    {
                        vh.SetUIVertex(vt, (j / 6) * 4 + j % 6);
                    }
                    if (j % 6 == 4)
                    {
                        vh.SetUIVertex(vt, (j / 6) * 4 + j % 6 - 1);
                    }
                }
            }
        }
    }
}
public class Line
{
    private int _startVertexIndex;
    private int _endVertexIndex;
    public int StartVertexIndex
    {
        get { return _startVertexIndex; }
    }
    public int EndVertexIndex
    {
        get { return _endVertexIndex; }
    }

    private int _vertexCount;
    public int VertexCount
    {
        get { return _vertexCount; }
    }
    /// <summary>
    /// 每一行的起始和结束顶点索引,包含改行的换行符
    /// </summary>
    /// <param name="startVertexIndex"></param>
    /// <param name="length"></param>
    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        // Six vertices per character: start 18 with length 2 gives end 29 and a count of 12.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }
}

using UnityEngine;
using System;
using System.Linq;
using System.Text;
using MelteLor;

public class TextSize {
	
	/* How to use:

		(script initialization)
		TextMesh tm=(text source);
		TextSize ts=new TextSize(tm);

		(after setting the text of the assigned TextMesh)
		ts.FitToWidth(wanted max width);

	*/

	private TextMesh textMesh;
	private Renderer renderer;

	public TextSize(TextMesh tm){
		this.textMesh=tm;
		this.renderer=tm.GetComponent<Renderer>();
	}

	public void FitToWidth(float wantedWidth){
		string originalText = this.textMesh.text;
		
		//it doesn't need to split if fits in the given width
		if (this.width <= wantedWidth)
		{
			string mergeBreakToken=ParsingTokens.JAPANESE_POSSIBLE_LINE_BREAK.ToString();
			if (originalText.Contains(mergeBreakToken))
			{
				this.textMesh.text=originalText.Replace(mergeBreakToken,""); //removes the possible line break tokens
			}
			
			return;
		}
		
		StringBuilder sb = new StringBuilder();
		
		//for each new line in the original text, splits it in the orginal
		string[] lines = originalText.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			sb.Append(wrapLine(line, wantedWidth));
			if (i < lines.Length - 1) {
				sb.Append(Environment.NewLine); // don't append for last one
			}
		}
		textMesh.text=sb.ToString();
	}

	//called from FitToWidth, fits one line
	private string wrapLine(string text, float maxWidth) {
		if (maxWidth == 0 || text.Length <= 0) {
			// no width set or empty string
			return text;
		}
		
		string splitSymbol = text.Contains(ParsingTokens.JAPANESE_POSSIBLE_LINE_BREAK.ToString()) ? "" : " "; //only uses space if not a japanese string
		
		string[] words = text.Split(new char[] { ParsingTokens.JAPANESE_POSSIBLE_LINE_BREAK, ' '});
		StringBuilder wrappedLine = new StringBuilder();
		string actualLine = String.Empty;
		
		//for each word, decides if fits in the actual line
		foreach (string word in words) {
			actualLine += word;
			actualLine += splitSymbol;
			if (GetTextWidth(actualLine) > maxWidth)
			{
				wrappedLine.Append(Environment.NewLine);
				actualLine = word;
			}

			wrappedLine.Append(word);
			wrappedLine.Append(splitSymbol);
		}
		
		return wrappedLine.ToString().Trim();
	}

	public float GetTextWidth(string s)
	{
		string currentText = textMesh.text;
		textMesh.text = s;
		// Uses bounds instead of width
		float result = renderer.bounds.size.x;
		textMesh.text = currentText;
		return result;
	}

	public float width{
		get{
			return renderer.bounds.size.x;
		}
	}
	
	public float height{
		get{
			return renderer.bounds.size.y;
		}
	}
}

/*
 * Shows an item's number in its label and, when clicked, asks the CustomSlider it was registered
 * with to centre it.
 */
using UnityEngine; 
using UnityEngine.EventSystems; 
using UnityEngine.UI;  
 
public class CItem : MonoBehaviour, IPointerClickHandler 
{ 
 
    private int _index;  
    public Text ShowTex; 
 
    private CustomSlider _customSlider;   
	
    /// <param name="_index">item编号</param> 
    /// <param name="_customSlider">customslider的引用</param> 
    public void SetIndex(int _index, CustomSlider _customSlider) 
    { 
        this._index = _index; 
        this._customSlider = _customSlider; 
        if (ShowTex) 
        { 
            ShowTex.text = (_index).ToString(); 
        } 
    }  

    public void OnPointerClick(PointerEventData eventData) 
    { 
        // Clicks before SetIndex has run are ignored.
        if(_customSlider != null) 
            _customSlider.ItemCenter(this); 
    } 
}

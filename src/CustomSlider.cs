/*
 * Sends drag deltas to ItemControl and has it snap to centre when the drag ends.
 */
using UnityEngine; 
using UnityEngine.EventSystems;
 
public class CustomSlider : MonoBehaviour, IDragHandler, IEndDragHandler 
{ 
    public CreateItems CreateItems; 
 
    public ItemControl ItemControl; 
 
 
    private void Start() 
    {  
        // Items must exist before ItemControl.Init receives CreateItems.
        CreateItems.Creat(this); 
        ItemControl.Init(this, CreateItems); 
    } 
     
    public void OnDrag(PointerEventData eventData) 
    { 
        ItemControl.OnDrag(eventData.delta);
    } 
 
    public void OnEndDrag(PointerEventData eventData) 
    {  
        ItemControl.AutomaticCenter(); 
    }
 
    public void ItemCenter(CItem item) 
    { 
        ItemControl.ItemCenter(item); 
    } 
}

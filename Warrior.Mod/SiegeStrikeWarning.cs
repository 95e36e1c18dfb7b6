/*
 * Create spawns a standalone object whose Awake draws a ground-hugging ring of radius 5 and a
 * hidden zigzag bolt that share one material, and shows a centre message. Update pulses the ring
 * until the delay, then swaps it for the bolt and plays thunder once. It destroys the object 0.35
 * seconds later. The material is freed in OnDestroy.
 */
using UnityEngine;

namespace Warrior.Mod;

// A warning ring marks the strike point until the lightning lands. An anchored
// warning disappears as soon as its siege is no longer striking.
public sealed class SiegeStrikeWarning : MonoBehaviour
{
    public static void Create(Vector3 position,float delay=4,ZDOID anchor=default)
    {
        var go=new GameObject("Oathbound storm warning"){transform={position=position}};
        // Awake runs inside AddComponent, before _delay and _anchor are assigned, so the start
        // time is taken at creation.
        var w=go.AddComponent<SiegeStrikeWarning>();w._delay=delay;w._anchor=anchor;
    }
    LineRenderer _ring,_bolt;Material _material;float _start,_delay=4;ZDOID _anchor;bool _struck;
    void Awake()
    {
        _start=Time.time;
        _material=new Material(Shader.Find("Sprites/Default"));
        _ring=gameObject.AddComponent<LineRenderer>();_ring.material=_material;_ring.useWorldSpace=false;_ring.loop=true;
        _ring.positionCount=48;_ring.widthMultiplier=.12f;_ring.endColor=_ring.startColor=new Color(1,.65f,.15f,.8f);
        for(int i=0;i<48;i++)
        {
            float a=i*Mathf.PI*2/48;Vector3 p=new Vector3(Mathf.Sin(a)*5,.15f,Mathf.Cos(a)*5);
            // Each point is lifted to the terrain height under it plus 0.15, in local space, so
            // the ring follows slopes. Without ZoneSystem it stays 0.15 above the origin.
            if(ZoneSystem.instance!=null&&ZoneSystem.instance.GetGroundHeight(transform.position+p,out float ground))p.y=ground-transform.position.y+.15f;
			_ring.SetPosition(i,p);
		}
        var bolt=new GameObject("Lightning");bolt.transform.SetParent(transform,false);_bolt=bolt.AddComponent<LineRenderer>();
        _bolt.material=_material;_bolt.useWorldSpace=false;_bolt.positionCount=8;_bolt.widthMultiplier=.3f;_bolt.endColor=_bolt.startColor=new Color(.7f,.85f,1);_bolt.enabled=false;
        // Vertices alternate x between 0 and 1.3 while rising 4 units each, a zigzag 28 units
        // tall.
        for(int i=0;i<8;i++)_bolt.SetPosition(i,new Vector3(i%2==0?0:1.3f,i*4,0));
        if(MessageHud.instance!=null)MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,"The commander calls down lightning!");
    }
    void Update()
    {
        float t=Time.time-_start;
        // An anchor whose IsNone is true skips the siege checks entirely.
        if(!_anchor.IsNone())
        {
            var zdo=ZDOMan.instance.GetZDO(_anchor);var siege=Plugin.ReadSiege(zdo);
            // Any failed check removes the warning at once, before the bolt or the thunder.
            if(siege==null||!siege.Active||siege.Paused||siege.Resume>0||zdo.GetLong("oathbound.siege.striketime",0)==0||!Plugin.SiegeOccupied(zdo.GetPosition())){Destroy(gameObject);return;}
        }
        // Width swings between 0.08 and 0.22 roughly 1.4 times a second.
        _ring.widthMultiplier=.08f+.07f*(1+Mathf.Sin(t*9));
        if(t>=_delay)
        {
            _ring.enabled=false;_bolt.enabled=true;
            // _struck limits the thunder to one play while the bolt stays visible for 0.35
            // seconds.
            if(!_struck){_struck=true;SiegeThunder.Play(transform.position);}
		}
		if(t>_delay+.35f)Destroy(gameObject);
    }
    void OnDestroy(){if(_material!=null)Destroy(_material);}
}

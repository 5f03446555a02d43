/*
 * Draws a pulsing marker and a direction arrow on each visible waypoint of the map, and lets
 * callers turn an arrow to follow a path. The constructor first builds one WPTrace per waypoint
 * index, flagging hidden ones, then creates sprites only for those not hidden. The dictionary must
 * therefore be filled before InitSprites runs. SetTrace later rotates a waypoint's arrow from the
 * path it is given and plays a bounce. Each tween helper reuses a tween already on the object,
 * snapping it to its end state first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PathTraces
{
    MEMap map;
    Dictionary<int, WPTrace> wpTraces;

    public PathTraces(MEMap map)
    {
        this.map = map;

        InitWPDictionary();
        InitSprites();
    }

    void InitWPDictionary()
    {
        // Keys run from 0 to allWayPoints.Count-1, matching the waypoint ids passed to SetTrace.
        this.wpTraces = new Dictionary<int, WPTrace>();
        for (int i=0; i<this.map.allWayPoints.Count; i++)
        {
            WPTrace wpTrace = new WPTrace();
            if ( LevelEngine.instance.map.IsHiddenWayPoint(i) )
            {
                wpTrace.hidden = true;
            }
            wpTraces.Add(i, wpTrace);
        }
    }

    void InitSprites()
    {
        tk2dSpriteCollectionData collection = LevelEngine.instance.library.miscPropsCollection;
        foreach (KeyValuePair<int, WPTrace> kvp in this.wpTraces)
        {
            if (kvp.Value.hidden)
                continue;

            // With the tweens added below, the marker is a faint yellow sprite that slowly swings
            // between -90 and 90 degrees and grows and shrinks between 0.8 and 1.3 scale.
            tk2dSprite center = tk2dSprite.AddComponent(new GameObject(), collection, collection.GetSpriteIdByName("WayPoint"));
            center.transform.position = this.map.MapToReal(this.map.allWayPoints[kvp.Key].mapPosition, -0.5f);
            center.color = new Color(1f, 1f, 0.5f, 0.15f);
            this.Center_AddTweenRotation(center.gameObject);
            this.Center_AddTweenScale(center.gameObject);
            kvp.Value.centerMarker = center;

            tk2dSprite arrow = tk2dSprite.AddComponent(new GameObject(), collection, collection.GetSpriteIdByName("Arrow"));
            arrow.transform.position = this.map.MapToReal(this.map.allWayPoints[kvp.Key].mapPosition, -0.55f);
            arrow.transform.localScale = new Vector3(1.2f, 0.7f, 1f);
            this.Arrow_AddTweenAlpha(arrow.gameObject);
            kvp.Value.arrow = arrow;
        }
    }

    private void Arrow_AddTweenAlpha(GameObject go)
    {
        TweenSpriteColor tsc = go.GetComponent<TweenSpriteColor>();
        if (tsc == null)
        {
            tsc = go.AddComponent<TweenSpriteColor>();
        }
        else
        {
            // Sampling at factor 1 puts the object at the old tween's end state before its
            // settings are replaced.
            tsc.Sample(1f, true);
        }

        tsc.duration = 0.5f;
        tsc.method = UITweener.Method.EaseInOut;
        tsc.style = UITweener.Style.PingPong;
        tsc.from = new Color(1f, 1f, 0.5f, 0.2f);
        tsc.to = new Color(1f, 1f, 0.5f, 0.6f);

        tsc.Reset();
        tsc.Play(true);

    }

    private void Center_AddTweenRotation(GameObject go)
    {
        TweenRotation tr = go.GetComponent<TweenRotation>();
        if (tr == null)
        {
            tr = go.AddComponent<TweenRotation>();
        }
        else
        {
            tr.Sample(1f, true);
        }

        tr.duration = 3f;
        tr.method = UITweener.Method.EaseInOut;
        tr.style = UITweener.Style.PingPong;
        tr.from = new Vector3(0f,0f,-90f);
        tr.to = new Vector3(0f,0f,90f);

        tr.Reset();
        tr.Play(true);
    }

    private void Center_AddTweenScale(GameObject go)
    {
        TweenScale ts = go.GetComponent<TweenScale>();
        if (ts == null)
        {
            ts = go.AddComponent<TweenScale>();
        }
        else
        {
            ts.Sample(1f, true);
        }

        ts.duration = 3f;
        ts.method = UITweener.Method.EaseInOut;
        ts.style = UITweener.Style.PingPong;
        ts.from = new Vector3(0.8f,0.8f,1f);
        ts.to = new Vector3(1.3f,1.3f,1f);

        ts.Reset();
        ts.Play(true);
    }

    public void SetTrace(int id, List<Vector2> path)
    {
        this.InitTrace(id, path);
    }

    private void InitTrace(int id, List<Vector2> path)
    {
        WPTrace wpTrace = wpTraces[id];
        if (wpTrace.hidden)
            return;

        // Uses only the first few points: with 10 points it takes path[0] to path[5], with 3
        // points path[0] to path[2]. The path needs at least one point.
        int i = 5;
        if (i >= path.Count)
        {
            i = path.Count - 1;
        }

        Quaternion rot = Quaternion.FromToRotation(path[i] - path[0], Vector3.right);
        wpTrace.arrow.transform.localRotation = rot;

        TweenScale ts = wpTrace.arrow.gameObject.GetComponent<TweenScale>();
        if (ts == null)
        {
            ts = wpTrace.arrow.gameObject.AddComponent<TweenScale>();
        }
        else
        {
            // Settles any earlier bounce first so localScale is back at its resting value;
            // otherwise the 1.5× start below would be taken from a scale still mid-bounce.
            ts.Sample(1f, true);
        }

        ts.duration = 1f;
        ts.method = UITweener.Method.BounceIn;
        ts.style = UITweener.Style.Once;
        // Starts 1.5 times larger and bounces down to the current scale; for example, x and y of
        // 1.2 and 0.7 start at 1.8 and 1.05.
        ts.from = wpTrace.arrow.transform.localScale * 1.5f;
        ts.to = wpTrace.arrow.transform.localScale;

        ts.Reset();
        ts.Play(true);
    }

    class WPTrace
    {
        public bool hidden;
        public tk2dSprite centerMarker;
        public tk2dSprite arrow;
    }



}

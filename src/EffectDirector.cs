/*
 * Spawns and animates pooled effects for the UI and the world: hints, flying items, scrolls and
 * coins, particle bursts, fireworks, floating text and a staged water delivery. Most effects take
 * an object from ColdwildPoolManager.Create, parent it under uiEffectHolder, animate it with a
 * DOTween sequence built on SmoothMoveCanvas, and pass it to ColdwildPoolManager.Return in a
 * completion callback. ShowHint and HideHint share the single activeHint field. The burst methods
 * fill one BurstParticle.ParticleSettings value and pass it to Init for each particle, changing
 * only the per-particle fields between calls. Awake publishes the instance through the static
 * activeDirector field.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EffectDirector : MonoBehaviour
{
    public enum HintDirection
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Assigned in Awake, so when several directors exist, the one that woke last is the one this
    /// field holds.
    /// </summary>
    public static EffectDirector activeDirector;

    public GameObject uiEffectHolder;

    public GameObject thinkingPrefab;
    public GameObject burstPrefab;
    public GameObject[] fireworkPrefabs;


    public GameObject uiGoldPanel;
    public GameObject uiTicketPanel;
    public GameObject uiFuelPanel;

    public GameObject yesEffectPrefab;
    public GameObject noEffectPrefab;

    public GameObject takenQuestFlyingPrefab;
    public GameObject gainedItemFlyingPrefab;
    public GameObject flyingCoinPrefab;
    public GameObject gainedResourcePrefab;
    public Sprite coinResourceIcon;
    public GameObject flyingTicketPrefab;
    public GameObject flyingTextPrefab;

    public GameObject flyingFuelPrefab;

    public GameObject flyingExpPrefab;
    public GameObject priceHintPrefab;
    public GameObject priceHintPrefabWithAverageCosts;
    public GameObject priceHintPrefabWithDemand;
    public GameObject errorHintPrefab;
    public GameObject resourceCostHintPrefab;
    public GameObject uiBurstParticlePrefab;
    public GameObject uiSmallBurstParticlePrefab;
    public GameObject uiBurstParticlePrefabNoGlow;
    public GameObject heartEffect;

    public GameObject waterPrefab;

    private const float COIN_FLY_TIME = 0.75f;
    /// <summary>
    /// The one hint this director tracks; HideHint returns it to the pool and clears it.
    /// </summary>
    private BasicHint activeHint;
    private void Awake()
    {
        activeDirector = this;
    }


    /// <summary>
    /// The hint is placed at the given position, then reparented; SetParent keeps its world
    /// position. Its pivot is set afterwards. The outsideElement offset is that element's size
    /// times the multipliers: a 200x80 element with multipliers (0.5, -1) shifts the hint by (100,
    /// -80). When setParentAsLastSibling is true, the parent is moved to the end of its siblings,
    /// not the hint itself.
    /// </summary>
    public GameObject ShowHint(GameObject hintPrefab, RectTransform parentElement, Vector2 position, string header, string text, bool closePrevious, Vector2 pivot, RectTransform outsideElement, Vector2 outsideElementPositionMultipliers, bool setParentAsLastSibling = true)
    {
        if (closePrevious && activeHint != null)
        {
            HideHint();
        }
        var hint = ColdwildPoolManager.Create(hintPrefab, Vector3.zero, Quaternion.identity);
        activeHint = hint.GetComponent<BasicHint>();
        activeHint.gameObject.SetActive(true);
        activeHint.transform.position = position;
        activeHint.transform.SetParent(parentElement);
        RectTransform rectTransform = hint.transform as RectTransform;
        // Copies the size of the first child, so the pivot and offsets apply to the visible
        // content. GetChild(0) throws if the prefab has no child.
        rectTransform.sizeDelta = (rectTransform.GetChild(0).transform as RectTransform).sizeDelta;
        rectTransform.pivot = pivot;
        if (outsideElement != null)
        {
            (activeHint.transform as RectTransform).anchoredPosition += new Vector2(outsideElement.sizeDelta.x * outsideElementPositionMultipliers.x, outsideElement.sizeDelta.y * outsideElementPositionMultipliers.y);
        }
        // Reparenting with world position kept adjusts localScale to preserve the world size.
        // Resetting it to one makes the hint follow the parent's scale instead.
        activeHint.transform.localScale = Vector3.one;
        if (setParentAsLastSibling)
        {
            parentElement.transform.SetAsLastSibling();
        }
        activeHint.ShowHint(header, text);
        return hint;
    }

    /// <summary>
    /// Flies a sprite from canvasFrom to canvasTo over one second, then shrinks it to zero over
    /// COIN_FLY_TIME. The success sound plays and the object is pooled only after the shrink ends.
    /// </summary>
    public void ItemGainedEffect(Vector3 canvasFrom, Vector3 canvasTo, Sprite itemSprite, Vector3 scale)
    {
        GameObject gainedItem = ColdwildPoolManager.Create(gainedItemFlyingPrefab, Vector3.zero, Quaternion.identity);
        gainedItem.GetComponent<Image>().sprite = itemSprite;
        var width = Mathf.RoundToInt(itemSprite.rect.width);
        var height = Mathf.RoundToInt(itemSprite.rect.height);
        // Halves both sides together until neither exceeds 128. For example, 300x200 gives 150x100
        // and then 75x50. Integer division can shift the aspect ratio slightly.
        for (; width > 128 || height > 128; width /= 2, height /= 2) { }
        (gainedItem.GetComponent<Image>() as Graphic).rectTransform.sizeDelta = new Vector2(width, height);
        gainedItem.transform.SetParent(uiEffectHolder.transform);
        gainedItem.transform.localScale = scale;
        gainedItem.transform.position = canvasFrom;

        SmoothMoveCanvas(gainedItem, canvasTo.x, canvasTo.y, 1f).OnComplete(delegate {
            gainedItem.transform.DOScale(0f, COIN_FLY_TIME).OnComplete(() =>
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound, 0.95f, 1.05f, 1f, true, false, false, false, 0.1f);
                ColdwildPoolManager.Return(gainedItem);

            });
        });
    }
    /// <summary>
    /// Follows the same move, shrink, sound and return chain as ItemGainedEffect, without any
    /// sprite or size setup.
    /// </summary>
    public void TakeQuestEffect(Vector3 canvasFrom, Vector3 canvasTo)
    {
        GameObject scroll = ColdwildPoolManager.Create(takenQuestFlyingPrefab, Vector3.zero, Quaternion.identity);
        scroll.transform.SetParent(uiEffectHolder.transform);
        scroll.transform.localScale = Vector3.one;
        scroll.transform.position = canvasFrom;

        SmoothMoveCanvas(scroll, canvasTo.x, canvasTo.y, 1f).OnComplete(delegate {
            scroll.transform.DOScale(0f, COIN_FLY_TIME).OnComplete(() =>
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound, 0.95f, 1.05f, 1f, true, false, false, false, 0.1f);
                ColdwildPoolManager.Return(scroll);

            });
        });
    }

    /// <summary>
    /// Does nothing when no hint is tracked, so callers may invoke it unconditionally.
    /// </summary>
    public void HideHint()
    {
        if (activeHint != null)
        {
            activeHint.HideHint();
            ColdwildPoolManager.Return(activeHint.gameObject);
            activeHint = null;
        }
    }
    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so every prefab index can be chosen.
    /// An empty array makes the indexing throw. The two-argument Vector3 sets z to zero.
    /// </summary>
    public void CreateFirework(Vector3 position)
    {
        GameObject firework = ColdwildPoolManager.Create(fireworkPrefabs[UnityEngine.Random.Range(0, fireworkPrefabs.Length)], position, Quaternion.identity);
        firework.transform.localScale = new Vector3(Util.RandomSign(), 1f);
    }
    /// <summary>
    /// Lifetime, fade start, gravity and scale are rolled once per call and shared by all
    /// particles; only dx and dy change per particle. With strength 30: gravityY is 562.5, dx falls
    /// in ±60, and dy falls in 75 to 93.75.
    /// </summary>
    public void CreateBurstUI(float burstParticleLifeTime, int amount, Transform parent, Color color, bool setPosition, Vector3 position, float strength)
    {

        BurstParticle.ParticleSettings ps = new BurstParticle.ParticleSettings();
        ps.color = color;
        ps.lifetime = burstParticleLifeTime * UnityEngine.Random.Range(0.9f, 1.1f);
        ps.fadeStartTime = ps.lifetime * 2 / 3f;
        ps.gravityY = strength * 18.75f;
        ps.scale = UnityEngine.Random.Range(0.4f, 0.6f);
        for (int i = 0; i < amount; i++)
        {

            ps.dx = UnityEngine.Random.Range(-strength * 0.2f, strength * 0.2f) * 10f;
            ps.dy = UnityEngine.Random.Range(strength, strength * 1.25f) * 2.5f;
            // Without setPosition, the particle stays at the world origin it was created at,
            // because SetParent keeps world position.
            var particle = ColdwildPoolManager.Create(uiBurstParticlePrefab, Vector2.zero, Quaternion.identity);
            particle.transform.SetParent(parent);
            particle.GetComponent<BurstParticle>().Init(ps);
            if (setPosition)
            {
                particle.transform.position = position;
            }
        }
    }
    /// <summary>
    /// Places particles on a circle of radius relativeDistance around targetPosition, starting at
    /// rest, with a per-particle gravity derived from each start offset and lifetime.
    /// </summary>
    public void CreateConvergingUI(GameObject particlePrefab, float burstParticleLifeTime, int amount, Transform parent, Color color, bool setPosition, Vector3 targetPosition, float relativeDistance)
    {
        BurstParticle.ParticleSettings ps = new BurstParticle.ParticleSettings();
        ps.color = color;
        ps.scale = UnityEngine.Random.Range(0.8f, 1f);
        for (int i = 0; i < amount; i++)
        {
            // The integer overload returns 0 to 359, and Mathf.Sin and Mathf.Cos read it as
            // radians. The points still lie on the circle, just not spaced by degrees.
            float angle = UnityEngine.Random.Range(0, 360);
            Vector3 startPos = new Vector3(relativeDistance * Mathf.Sin(angle), relativeDistance * Mathf.Cos(angle));

            ps.lifetime = burstParticleLifeTime * UnityEngine.Random.Range(0.9f, 1.1f);
            ps.fadeStartTime = ps.lifetime * 0.9f;
            // Chosen so that half of gravity times lifetime squared equals the start offset. For
            // example, offset y 100 with lifetime 1 gives gravityY 200. A zero lifetime divides by
            // zero.
            ps.gravityY = startPos.y * 2 / (ps.lifetime * ps.lifetime);
            ps.gravityX = startPos.x * 2 / (ps.lifetime * ps.lifetime);
            ps.dy = 0;
            ps.dx = 0;
            var particle = ColdwildPoolManager.Create(particlePrefab, Vector2.zero, Quaternion.identity);
            particle.transform.SetParent(parent);
            particle.GetComponent<BurstParticle>().Init(ps);
            if (setPosition)
            {
                particle.transform.position = targetPosition + startPos;
            }
        }
    }
    /// <summary>
    /// Same shared settings as CreateBurstUI, but particles scatter in every direction with weaker
    /// gravity.
    /// </summary>
    public void CreateFireworkBurstUI(GameObject uiBurstParticle, float burstParticleLifeTime, int amount, Transform parent, Color color, bool setPosition, Vector3 position, float strength)
    {
        BurstParticle.ParticleSettings ps = new BurstParticle.ParticleSettings();
        ps.color = color;
        ps.lifetime = burstParticleLifeTime * UnityEngine.Random.Range(0.9f, 1.1f);
        ps.fadeStartTime = ps.lifetime * 2 / 3f;
        ps.gravityY = strength * 7.5f;
        ps.scale = UnityEngine.Random.Range(0.4f, 0.6f);
        for (int i = 0; i < amount; i++)
        {
            ps.dx = UnityEngine.Random.Range(-strength, strength) * 5f;
            // Pushes each velocity 10 further from zero so no particle hangs still. Mathf.Sign
            // returns 1 for 0, so a zero roll becomes 10. With strength 30, magnitudes range from
            // 10 to 160.
            ps.dx += 10f * Mathf.Sign(ps.dx);
            ps.dy = UnityEngine.Random.Range(-strength, strength) * 5f;
            ps.dy += 10f * Mathf.Sign(ps.dy);
            var particle = ColdwildPoolManager.Create(uiBurstParticle, Vector2.zero, Quaternion.identity);
            particle.transform.SetParent(parent);
            particle.GetComponent<BurstParticle>().Init(ps);
            if (setPosition)
            {
                particle.transform.position = position;
            }
        }
    }
    /// <summary>
    /// X eases InOutSine while Y, joined to run in parallel, eases InQuad. Y therefore lags early
    /// and catches up late, producing a curved path. The object needs a RectTransform, or the cast
    /// yields null and the tween call fails. Being static, it is usable without a director
    /// instance.
    /// </summary>
    public static Sequence SmoothMoveCanvas(GameObject movingObject, float x, float y, float time)
    {
        return DOTween.Sequence().Append((movingObject.transform as RectTransform).DOMoveX(x, time).SetEase(Ease.InOutSine)).Join(((movingObject.transform as RectTransform).DOMoveY(y, time).SetEase(Ease.InQuad)));
    }
    /// <summary>
    /// Passes COIN_FLY_TIME as the fly interval and uses a default scale of 1, not FlyUpObject's 2.
    /// </summary>
    public void FlyUpCoins(GameObject from, GameObject to, int amount, float scale = 1f)
    {
        FlyUpObject(flyingCoinPrefab, MusicHolder.instance.coinParticleCollisionSound, COIN_FLY_TIME, from, to, amount, scale);
    }
    /// <summary>
    /// Both ends may be UI or world objects. World positions go through
    /// Camera.main.WorldToScreenPoint, and the source is raised 5 units first. Each object starts
    /// 0.05 s after the previous one, pops out while growing from zero, waits half of flyInterval,
    /// then flies to the target over the other half.
    /// </summary>
    public void FlyUpObject(GameObject objPrefab, AudioClip sound, float flyInterval, GameObject from, GameObject to, int amount, float scale = 2f)
    {

        ScalePing scalePing = to.GetComponent<ScalePing>();
        for (int i = 0; i < amount; i++)
        {
            GameObject flyingObj = ColdwildPoolManager.Create(objPrefab, Vector3.zero, Quaternion.identity);
            flyingObj.transform.SetParent(uiEffectHolder.transform);
            if (from.transform is RectTransform)
            {
                flyingObj.transform.position = from.transform.position;
            }
            else
            {
                flyingObj.transform.position = Camera.main.WorldToScreenPoint(from.transform.position + new Vector3(0f, 5f));
            }
            // Captured when the sequence is built, so a target that moves later is not followed.
            Vector2 newPos = to.transform.position;
            if (!(to.transform is RectTransform))
            {
                newPos = Camera.main.WorldToScreenPoint(to.transform.position);
            }
            Sequence s = DOTween.Sequence();

            s.AppendInterval(0.05f * i);
            var t = flyingObj.transform as RectTransform;
            t.localScale = Vector3.zero;

            // The fraction i / (amount - 1) runs from 0 to 1 and maps to an angle from 0 to π on a
            // circle of radius width × scale × 2. With amount 3, width 40 and scale 1, the offsets
            // are (0,80), (80,0) and (0,-80). Max(1, …) keeps a single object from dividing by
            // zero.
            s.Append(t.DOAnchorPos(new Vector2(t.anchoredPosition.x + t.sizeDelta.x * scale * 2f * Mathf.Sin(((float)i / Mathf.Max(1, amount - 1)) * Mathf.PI), t.anchoredPosition.y + t.sizeDelta.x * scale * 2f * Mathf.Cos(((float)i / Mathf.Max(1, amount - 1)) * Mathf.PI)), 0.3f));
            s.Join(t.DOScale(Vector3.one * scale, 0.3f));
            s.AppendInterval(flyInterval / 2);
            s.Append(SmoothMoveCanvas(flyingObj, newPos.x, newPos.y, flyInterval / 2).OnComplete(delegate
            {
                if (scalePing != null)
                {
                    scalePing.Ping(0.25f, 1.5f);
                }
                if (sound != null)
                {
                    MusicHandler.currentHandler.PlayAudio(sound, 0.95f, 1.05f, 0.5f, true, false, false, false, 0.1f);
                }
                ColdwildPoolManager.Return(flyingObj);
            }));
            // Appended after the move, so it reads flyingObj's position once that move has
            // completed.
            s.AppendCallback(delegate
            {
                CreateFireworkBurstUI(uiSmallBurstParticlePrefab, 0.5f, 10, uiEffectHolder.transform, new Color(1f, 229f / 255f, 145f / 255f), true, flyingObj.transform.position, 30f);
            });
        }
    }

    

    /// <summary>
    /// Init runs before parenting. The holder override replaces uiEffectHolder only when it is
    /// non-null, and the scale keeps z at zero.
    /// </summary>
    public void CreateFlyingText(string txt, Sprite sprite, Vector3 position, bool fixedSpeed = false, float localScale = 1f, FlyUpText.OnComplete onComplete = null, RectTransform uiEffectHolderOverride = null)
    {
        GameObject poptextGO = ColdwildPoolManager.Create(flyingTextPrefab, position, Quaternion.identity);
        poptextGO.GetComponent<FlyUpText>().Init(txt, sprite, fixedSpeed, onComplete);
        if (uiEffectHolderOverride == null)
        {
            poptextGO.transform.SetParent(uiEffectHolder.transform);
        }
        else
        {
            poptextGO.transform.SetParent(uiEffectHolderOverride);
        }
        poptextGO.transform.localScale = new Vector3(localScale, localScale);
        poptextGO.transform.position = position;
    }
    /// <summary>
    /// Tints the particle system's start color and scales it uniformly at the given world position.
    /// </summary>
    public void CreateResourceBurst(Vector3 position, float scale, Color color)
    {
        GameObject burst = ColdwildPoolManager.Create(burstPrefab, position, Quaternion.identity);
        burst.GetComponent<ParticleSystem>().startColor = color;
        burst.transform.localScale = Vector3.one * scale;
    }
    /// <summary>
    /// Like FlyUpObject, but each object rises straight up by its own height and flies quickly. It
    /// waits 0.25 s, then moves over about 0.167 s, while a joined tween shrinks it to 0.2 of its
    /// scale over 0.25 s.
    /// </summary>
    public void LoadToShip(GameObject objPrefab, RectTransform canvas, GameObject from, GameObject to, Sprite resourceSprite, int amount = 1, AudioClip sound = null)
    {
        float flyUpSpeed = 0.5f;
        float scale = 1f;
        ScalePing scalePing = to.GetComponent<ScalePing>();
        for (int i = 0; i < amount; i++)
        {
            GameObject flyingObj = ColdwildPoolManager.Create(objPrefab, Vector3.zero, Quaternion.identity);
            flyingObj.GetComponent<Image>().sprite = resourceSprite;
            flyingObj.transform.SetParent(uiEffectHolder.transform);
            if (from.transform is RectTransform)
            {
                flyingObj.transform.position = from.transform.position;
            }
            else
            {
                flyingObj.transform.position = Camera.main.WorldToScreenPoint(from.transform.position + new Vector3(0f, 5f));
            }
            Vector2 newPos = to.transform.position;
            if (!(to.transform is RectTransform))
            {
                newPos = Camera.main.WorldToScreenPoint(to.transform.position);
            }
            Sequence s = DOTween.Sequence();

            s.AppendInterval(0.05f * i);
            var t = flyingObj.transform as RectTransform;
            t.localScale = Vector3.zero;
            s.Append(t.DOAnchorPos(new Vector2(t.anchoredPosition.x, t.anchoredPosition.y + t.sizeDelta.y * scale), 0.3f));
            s.Join(t.DOScale(Vector3.one * scale, 0.3f));
            s.AppendInterval(flyUpSpeed / 2);
            // The sound, ping and return run when the move completes, before the joined shrink
            // tween has finished.
            s.Append(SmoothMoveCanvas(flyingObj, newPos.x, newPos.y, flyUpSpeed / 3f).OnComplete(delegate
            {
                if (scalePing != null)
                {
                    scalePing.Ping(0.15f, 1.1f);
                }
                if (sound != null)
                {
                    MusicHandler.currentHandler.PlayAudio(sound, 0.95f, 1.05f, 0.5f, true, false, false, false, 0.1f);
                }
                ColdwildPoolManager.Return(flyingObj);
            }));
            s.Join(t.DOScale(Vector3.one * 0.2f * scale, flyUpSpeed / 2));
            s.AppendCallback(delegate
            {
                CreateFireworkBurstUI(uiSmallBurstParticlePrefab, 0.5f, 10, uiEffectHolder.transform, new Color(1f, 229f / 255f, 145f / 255f), true, flyingObj.transform.position, 30f);
            });
        }
    }
    /// <summary>
    /// Delivers water in five steps spaced 0.25 s apart, the first at 0.25 s and the last at 1.25
    /// s. Each step spawns a water object flying from `from` to `to` and adds one share to the
    /// ship.
    /// </summary>
    public void TakeWater(int waterAmount, Vector3 from, Vector3 to, ShipData playerShip)
    {
        Sequence sequence = DOTween.Sequence();
        int waterLeft = waterAmount;
        for (int i = 0; i < 5; i++)
        {
            // A for-loop variable is shared by all closures, so the copy gives each callback its
            // own index.
            int part = i;
            sequence.AppendInterval(0.25f);
            sequence.AppendCallback(delegate () {
                FeedingApple feedingApple = ColdwildPoolManager.Create(waterPrefab, from, Quaternion.identity).GetComponent<FeedingApple>();
                feedingApple.Init(to, 0.9f);
                feedingApple.rewardClip = MusicHolder.instance.gainSound;

                // The first four steps add waterAmount / 5, and the last adds whatever remains.
                // For 12 that is 2, 2, 2, 2, 4; for 3 it is 0, 0, 0, 0, 3. The callbacks run in
                // order and share waterLeft, so the total always equals waterAmount.
                playerShip.AddWater(part != 4 ? waterAmount / 5 : waterLeft);
                waterLeft -= waterAmount / 5;
            });
        }
    }
}

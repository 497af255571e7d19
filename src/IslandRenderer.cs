using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class IslandRenderer : MonoBehaviour 
{
    public Canvas mainCanvas;

    private  SpriteOrderingGenerator islandOrderGenerator;
	public Material buildingMaterial;
    public Material normalMaterial;

    [System.Serializable]
    public struct IslandDisplay
    {
        public string buildingType;
        public GameObject[] buildingDisplay;
    }

    public IslandDisplay[] possibleIslandSprites;
    public GameObject[] bridgeVariations;


    public List<GameObject> islandList;

    public MultipathConnector waypointConnector;

    IslandMapStruct activeIsland;

    public GameObject GetTileBuilding(string buildingName,int genome)
    {
        for (int i = 0; i < possibleIslandSprites.Length; ++i)
        {
            if (possibleIslandSprites[i].buildingType.ToLower() == buildingName.ToLower())
            {
                return possibleIslandSprites[i].buildingDisplay[Mathf.Min(possibleIslandSprites[i].buildingDisplay.Length - 1, genome)];
            }
        }
        return null;
    }

    public float firstCalculatedCameraPos;

    float lastX;

    public float rightBorder;

	public const float TILE_FLY_IN_TIME = 0.75f;
	public const float TILE_REVEAL_TIME = 1f;


    public void AddTileToChain(IslandTileStruct tile, bool justBuilt)
    {
        //set last X dimension
		GameObject prefab = GetTileBuilding(tile.buildingType, tile.biome);
		float myXDim = lastX;
        if (tile.buildingType == MansionTileStruct.MANSION_IDENTIFICATOR)
        {
            myXDim += 60f;
        }
        else
        {
            SpriteRenderer tileSprite = prefab.GetComponent<SpriteRenderer>();
            lastX += tileSprite.sprite.rect.width / 2f;
            myXDim = lastX;
        }

        float yDim = 0f;

        var coordinates = prefab.GetComponent<BuildingCoordinateAdjuster>();
        if (coordinates != null)
        {
            yDim = coordinates.adjustedDrawCoordinates.y;
            lastX -= coordinates.adjustedDrawCoordinates.x;
            myXDim -= coordinates.adjustedDrawCoordinates.x;
            coordinates.tileId = tile.tileId;
        }
		GameObject islandBase = ColdwildPoolManager.Create(prefab,new Vector3(myXDim, yDim), Quaternion.identity);

		islandBase.GetComponentInChildren<BuildingInteractionIcon>().Init(tile);

		if (tile.buildingType == MansionTileStruct.MANSION_IDENTIFICATOR)
		{
			lastX = myXDim + islandBase.GetComponent<MansionDisplay>().GetWidth();
		}
		else
		{
			// Add sorting order
			SpriteRenderer islandSpriteRenderer = islandBase.GetComponent<SpriteRenderer>();
			islandSpriteRenderer.sortingOrder = islandOrderGenerator.RequestNewOrder();

			lastX += islandSpriteRenderer.sprite.rect.width / 2f - 2f;
		}

		islandList.Add(islandBase);
		if (justBuilt)
		{
			ObserverEngine.instance.SendGameMessage("", new ObserverEngine.ObserverMessage("BUILDING_BUILT_KEY"));
			StartCoroutine(BuildBuilding(islandBase.GetComponent<SpriteRenderer>(), TILE_FLY_IN_TIME, TILE_REVEAL_TIME, buildingMaterial, normalMaterial));
            islandBase.transform.position -= new Vector3(0, 200);
            Tweener tweener = islandBase.transform.DOMoveY(islandBase.transform.position.y + 200, TILE_FLY_IN_TIME, false).SetEase(Ease.InSine).OnComplete(() => {
                BuildingInteractionIcon biiToShow = islandBase.GetComponentInChildren<BuildingInteractionIcon>();
                if (biiToShow != null)
                    biiToShow.FadeIn();
            });
		}
        waypointConnector.connectedPaths.Add(islandBase.GetComponent<WaypointPathHolder>());

        rightBorder = lastX;
    }

    IEnumerator BuildBuilding(SpriteRenderer sr, float initialWait, float duration, Material initialMaterial,Material finalMaterial)
	{
		sr.material = initialMaterial;
		sr.material.SetFloat("_OneColorStrength", 1f);

        yield return new WaitForSeconds(initialWait/2);
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingBeingBuilt, 1f, 1f, 1.5f, true);
        yield return new WaitForSeconds(initialWait /2);

        float t = 0f;
		float lastAppear = 0;
        while (t < 0.35f)
        {
			lastAppear -= Time.deltaTime;

			if(lastAppear < 0)
			{
				EffectDirector.activeDirector.CreateConvergingUI(EffectDirector.activeDirector.uiBurstParticlePrefabNoGlow, .25f, 5, EffectDirector.activeDirector.uiEffectHolder.transform, Color.white, true, Camera.main.WorldToScreenPoint(sr.gameObject.transform.position), (sr.sprite.rect.size.x) * mainCanvas.transform.localScale.x );
				lastAppear = 0.1f;
			}
            t += Time.deltaTime;
			yield return null;
        }
        t = 0f;

        while (t < (duration ))
        {
			if(t <  (duration / 4 ))
			{
				lastAppear -= Time.deltaTime;

				if(lastAppear < 0)
				{
					EffectDirector.activeDirector.CreateConvergingUI(EffectDirector.activeDirector.uiBurstParticlePrefabNoGlow, .25f, 5, EffectDirector.activeDirector.uiEffectHolder.transform, Color.white, true, Camera.main.WorldToScreenPoint(sr.gameObject.transform.position), (sr.sprite.rect.size.x) * mainCanvas.transform.localScale.x );
					lastAppear = 0.1f;
				}
			}
            t += Time.deltaTime;

            sr.material.SetFloat("_OneColorStrength", Mathf.Max(0,1f- (t / duration)));
            yield return null;
        }
        sr.material = finalMaterial;
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingDoneBuilt, 0.75f, 0.8f, 0.5f, true);
    }

    public void AddBridge(bool justBuilt, int biome = 0)
    {
		BuildingCoordinateAdjuster b = islandList[islandList.Count - 1].GetComponent<BuildingCoordinateAdjuster>();

		//previous tile wants a custom after-margin. So add it
		GameObject prefab = bridgeVariations[biome];
		SpriteRenderer bridgeBetween = prefab.GetComponent<SpriteRenderer>();

		lastX += bridgeBetween.sprite.rect.width / 2f;
		if(b != null)
		{
			lastX += b.adjustedDrawCoordinatesAfter.x;
		}

		GameObject bridge = ColdwildPoolManager.Create(prefab, new Vector3(lastX,-11f), Quaternion.identity);

        SpriteRenderer sr = bridge.GetComponent<SpriteRenderer>();
        sr.sortingOrder = islandOrderGenerator.RequestNewOrder();


		if(justBuilt)
		{
			bridge.GetComponent<Bridge>().GradualAppear(TILE_FLY_IN_TIME + TILE_REVEAL_TIME);
		}
		lastX += bridgeBetween.sprite.rect.width / 2f - 2f;
    }

    public void Init(IslandMapStruct _drawableIsland)
    {
        islandOrderGenerator = new SpriteOrderingGenerator(2);

        activeIsland = _drawableIsland;
        float totalX = 0;
        for (int i = 0; i < activeIsland.tiles.Count; ++i)
        {
			
            AddTileToChain(activeIsland.tiles[i], false);
            if (i != activeIsland.tiles.Count - 1)
            {
                AddBridge(false, _drawableIsland.tiles[0].biome);
            }


        }

        //now calculate the camera position
        if (activeIsland.tiles.Count == 1)
            firstCalculatedCameraPos = totalX / 2f;
       
    }

    internal void AddTile(IslandTileStruct tile, bool justBuilt = true)
    {
        AddBridge(justBuilt);
        AddTileToChain(tile, justBuilt);
    }

    public GameObject getTileWithType(string tileType)
    {
        for (int i = 0; i < islandList.Count; i++)
        {
            BuildingInteractionIcon biiToShow = islandList[i].GetComponentInChildren<BuildingInteractionIcon>();
            if (biiToShow != null && biiToShow.islandTile.buildingType == tileType)
            {
                return islandList[i];
            }
        }
        return null;
    }

    public int GetBuildingAt(float xPosition, float lookupRange)
    {
        for (int i = 0; i < islandList.Count; ++i)
        {
            if (islandList[i].transform.position.x > xPosition - lookupRange && islandList[i].transform.position.x < xPosition + lookupRange)
            {
                return i;
            }
        }
        return -1;
    }

}

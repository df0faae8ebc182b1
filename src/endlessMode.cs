/*
 * Builds an endless side-scrolling course out of themed platforms, laid left to right in chunks.
 * Awake picks a random theme and instantiates its background. Start builds the whole first
 * progression chunk at once and puts the player on its first platform. Later chunks are requested
 * through generateNextChunk and then built a few platforms at a time from FixedUpdate. Every
 * placement reads and advances shared state: the x cursor platformAnchor, the previous platform's
 * top-right corner and the running platform count. Gap and platform goop and pit hazards are
 * scattered between and over the platforms as they are placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessMode : MonoBehaviour {
    public GameObject backgroundLayer, platformsLayer, entitiesLayer;
    public GoopProperties goopProperties;

    public Theme[] themes;
    [System.NonSerialized]
    public Theme currentTheme = null;

    /// <summary>
    /// Used in order: index 0 is built in Start, and once the end is reached the last entry is
    /// reused for every later chunk.
    /// </summary>
    public ChunkProperties[] progressionChunks;
    /// <summary>
    /// One entry per career level, picked by level minus one and clamped to the array, so it needs
    /// at least one entry.
    /// </summary>
    public LevelChunkProperties[] levelChunkProperties;

    [System.NonSerialized]
    public List<Platform> platforms = new List<Platform>();
    [System.NonSerialized]
    public Vector3 platformAnchor, spawnPosition;

    public float platformPostHeight = 3f;

    /// <summary>
    /// These maxima apply from the second progression chunk on; the first chunk uses the level's
    /// own values. The fix flags turn the height cap on or off per platform type.
    /// </summary>
    public float maxNormalPlatformHeightDifference = 8.5f;
    public float maxLiftPlatformHeightDifference = 8f;
    public float maxCollapsingPlatformHeightDifference = 7f;
    public bool fixNormalPlatformHeightDifference = true;
    public bool fixLiftPlatformHeightDifference = true;
    public bool fixCollapsingPlatformHeightDifference = true;

    /// <summary>
    /// Multiplier on the allowed rise, interpolated from x to y over the level's
    /// heightDifferenceMultiplierSpread platforms.
    /// </summary>
    public Vector2 heightDifferenceMultiplierRange = new Vector2(0.3f, 1f);

    /// <summary>
    /// Platforms built per FixedUpdate batch, one batch every progressChunkDelayTime seconds.
    /// </summary>
    public int progressChunkMaxIteration = 1;
    public float progressChunkDelayTime = 0.3f;

    public Vector2 firstPlatformHeightRange = new Vector2(2f, 3.5f);

    private PlayerController player;
    private RectTransform platformRect;
    private Vector2 lastPlatformCorner;
    /// <summary>
    /// chunkIterator indexes progressionChunks; platformIterator counts every platform placed this
    /// run and is never reset; generationIterator is the next platform index inside the queued
    /// chunk.
    /// </summary>
    private int chunkIterator = 0, platformIterator = 0, generationIterator = 0;
    /// <summary>
    /// Non-null while a chunk is only partly built; FixedUpdate keeps building it and
    /// generateNextChunk ignores calls until it clears.
    /// </summary>
    private ChunkProperties queuedChunk;
    private float progressChunkDelayDelta = 0f;
    /// <summary>
    /// Allowed rise per platform type for the chunk being built, reloaded on each generateChunk
    /// call.
    /// </summary>
    private float normalplatformHeightDifference, liftplatformHeightDifference, collapsingplatformHeightDifference;

    void Awake () {
        player = Pipeline.instance.player;

        // Scratch RectTransform used only to work out each platform's centre and size; it never
        // shows anything itself.
        platformRect = gameObject.AddComponent<RectTransform>();

        if(themes.Length > 0) {
            int rand = Random.Range(0, themes.Length);
            currentTheme = themes[rand];

            GameObject goBackground = Instantiate(currentTheme.backgroundPrefab, currentTheme.backgroundPrefab.transform.position, Quaternion.identity) as GameObject;
            goBackground.transform.SetParent(backgroundLayer.transform, false);

            // Only theme indices 0 and 1 set the game-over texts; any other theme leaves them as
            // they were.
            switch(rand) {
                case 0: //green landscape
                    Pipeline.instance.language.instance.gameOver.verticalKill.current = Pipeline.instance.language.instance.gameOver.verticalKill.greenLandscape;
                    Pipeline.instance.language.instance.gameOver.pitHazard.current = Pipeline.instance.language.instance.gameOver.pitHazard.greenLandscape;
                    break;
                case 1: //desert
                    Pipeline.instance.language.instance.gameOver.verticalKill.current = Pipeline.instance.language.instance.gameOver.verticalKill.desert;
                    Pipeline.instance.language.instance.gameOver.pitHazard.current = Pipeline.instance.language.instance.gameOver.pitHazard.desert;
                    break;
            }
        }
    }

    void Start() {
        if(progressionChunks.Length > 0) {
            // Raising the batch size to the chunk's platformCount builds the whole first chunk in
            // this one call, so the spawn platform exists before the player is moved; the old
            // batch size is put back straight after.
            int oldPlatformsCount = progressChunkMaxIteration;
            progressChunkMaxIteration = progressionChunks[0].platformCount;
            generateChunk(progressionChunks[0]);
            progressChunkMaxIteration = oldPlatformsCount;

            // Clamped so that with a single progression chunk the index stays at 0, and otherwise
            // later chunks count as chunkIterator >= 1.
            chunkIterator = Mathf.Min(progressionChunks.Length - 1, chunkIterator + 1);

            // Keeps the player's own z and takes x and y from the first platform.
            player.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Pipeline.instance.player.transform.position.z);
        }
    }

    void FixedUpdate () {
        if(queuedChunk == null)
            return;

        // Inside FixedUpdate this is the fixed step. With the defaults (one platform every 0.3 s)
        // a 10-platform chunk gets its first platform from generateNextChunk and the other nine
        // over about 2.7 s.
        progressChunkDelayDelta += Time.deltaTime;
        if(progressChunkDelayDelta >= progressChunkDelayTime) {
            progressChunkDelayDelta = 0f;
            generateChunk(queuedChunk);
        }
    }

    /// <summary>
    /// Does nothing while a chunk is still queued, so repeated calls never stack chunks.
    /// </summary>
    public void generateNextChunk() {
        if(queuedChunk == null) {
            // Builds the first batch right away; FixedUpdate builds the rest. The index is
            // advanced before those later batches run, so they already see the new chunkIterator.
            generateChunk(progressionChunks[chunkIterator]);
            chunkIterator = Mathf.Min(progressionChunks.Length - 1, chunkIterator + 1);
        }
    }

    private void generateChunk(ChunkProperties chunk) {
        if(chunk == null)
            return;
        if(currentTheme == null)
            return;

        // Queuing here lets FixedUpdate resume the same chunk at generationIterator.
        if(queuedChunk == null)
            queuedChunk = chunk;

        if(!Pipesession.instance.career.loaded)
            Pipeline.instance.saveManager.load();
        
        // Career level 1 maps to index 0; level 0 or below also gives 0, and levels past the end
        // give the last entry.
        LevelChunkProperties levelChunk = levelChunkProperties[Mathf.Clamp((int)Pipesession.instance.career.level.Value - 1, 0, levelChunkProperties.Length - 1)];

        RandomLottery.LotteryTicket gapTicket = goopProperties.gapTicket;
        // Normal platforms are always in the draw; lift and collapsible ones join when the level
        // allows them or from the second chunk on, so the array has one to three tickets.
        RandomLottery.LotteryTicket[] tickets = new RandomLottery.LotteryTicket[1 + (levelChunk.spawnLiftPlatforms || chunkIterator >= 1 ? 1 : 0) + (levelChunk.spawnCollapsiblePlatforms || chunkIterator >= 1 ? 1 : 0)];
        tickets[0] = chunk.normalPlatform.ticket;

        // Next free slot, so the collapsible ticket lands at 1 when lift platforms are off and at
        // 2 when they are on.
        int ii = 1;
        if(levelChunk.spawnLiftPlatforms || chunkIterator >= 1) {
            tickets[ii] = chunk.liftPlatform.ticket;
            ii++;
        }
        if(levelChunk.spawnCollapsiblePlatforms || chunkIterator >= 1) {
            tickets[ii] = chunk.collapsiblePlatform.ticket;
        }

        Vector2 rectSize = Vector2.zero;

        if(chunkIterator >= 1) { //level 2 settings
            normalplatformHeightDifference = maxNormalPlatformHeightDifference;
            liftplatformHeightDifference = maxLiftPlatformHeightDifference;
            collapsingplatformHeightDifference = maxCollapsingPlatformHeightDifference;
        } else { //level 1 settings
            normalplatformHeightDifference = levelChunk.normalplatformHeightDifference;
            liftplatformHeightDifference = levelChunk.liftplatformHeightDifference;
            collapsingplatformHeightDifference = levelChunk.collapsingplatformHeightDifference;
            // Only the first chunk uses the level's gap-goop odds; later chunks keep the shared
            // goopProperties.gapTicket.
            gapTicket = levelChunk.goopGapTicket;
        }

        // Writes 1 into the level entry itself when the spread is zero or less, which keeps the
        // division in the height multiplier below from dividing by zero.
        if(levelChunk.heightDifferenceMultiplierSpread <= 0)
            levelChunk.heightDifferenceMultiplierSpread = 1;
        
        // Builds at most progressChunkMaxIteration platforms, resuming at generationIterator and
        // stopping at the chunk's platformCount.
        for(int i = generationIterator; i < Mathf.Min(generationIterator + progressChunkMaxIteration, chunk.platformCount); i++) {
            RandomLottery.LotteryTicket ticket = RandomLottery.raffle(tickets);

            // The first platform of the run is always a normal one, whatever the draw, because the
            // player spawns on it.
            if(platformIterator == 0 || ticket.identifier == chunk.normalPlatform.ticket.identifier) {
                //normal platform
                GameObject goPlatform = Instantiate(currentTheme.normalPlatformPrefab, platformAnchor, Quaternion.identity) as GameObject;
                goPlatform.transform.SetParent(platformsLayer.transform, false);

                // Height counts from the platform's base and always includes platformPostHeight.
                rectSize = new Vector2(Random.Range(chunk.normalPlatform.widthRange.x, chunk.normalPlatform.widthRange.y), platformPostHeight + Random.Range(chunk.normalPlatform.heightRange.x, chunk.normalPlatform.heightRange.y));

                // Lerp clamps its t to 0..1. With defaults 0.3..1, spread 10 and platformIterator
                // 5, t is 0.5, the multiplier is 0.65, and the allowed rise is 0.65 * 8.5 = 5.525.
                float hDiff = Mathf.Lerp(heightDifferenceMultiplierRange.x, heightDifferenceMultiplierRange.y, (float)platformIterator / levelChunk.heightDifferenceMultiplierSpread) * normalplatformHeightDifference;
                // lastPlatformCorner.y is the previous top (platformAnchor.y plus its height), so
                // while platformAnchor.y is zero this caps how far this top may rise above it,
                // never going below platformPostHeight.
                if(platformIterator > 0 && fixNormalPlatformHeightDifference && rectSize.y - lastPlatformCorner.y > hDiff) { //dont let the paltforms be too high
                    rectSize.y = Mathf.Max(platformPostHeight, lastPlatformCorner.y + hDiff);
                }

                if(platformIterator == 0)
                    rectSize.y = platformPostHeight + Random.Range(firstPlatformHeightRange.x, firstPlatformHeightRange.y); //first platform

                platformRect.sizeDelta = rectSize;
                // Centre of the box: x at the cursor and y half the height above the base.
                platformRect.anchoredPosition = new Vector2(platformAnchor.x, (platformAnchor.y + (rectSize.y * 0.5f)));

                if(platformIterator == 0) { //set the spawn position
                    // The player starts centred on this platform, just above its top by the
                    // collider radius plus a small margin.
                    spawnPosition = new Vector3(platformAnchor.x, platformAnchor.y + rectSize.y + Pipeline.instance.player.circleCollider.radius + 0.01f);
                    // The spawn platform is centred on the cursor, so the cursor is moved back
                    // half a width; adding the full width below then puts it at the right edge.
                    platformAnchor -= new Vector3(rectSize.x * 0.5f, 0f, 0f);
                } else {
                    // Every later platform is shifted right by half its width, so its left edge
                    // sits on the cursor.
                    platformRect.anchoredPosition += new Vector2(rectSize.x * 0.5f, 0f);

                    //spawn goop
                    spawnGoop(platformRect, lastPlatformCorner, gapTicket);
                    if(levelChunk.spawnPitHazards || chunkIterator >= 1) {
                        spawnPitHazard(chunk, platformRect, lastPlatformCorner);
                    }
                }

                goPlatform.transform.position = platformRect.anchoredPosition;
                goPlatform.GetComponent<BoxCollider2D>().size = rectSize;

                // Advances past this platform plus a random gap, never narrower than the player's
                // diameter.
                platformAnchor += new Vector3(rectSize.x + Mathf.Max(player.circleCollider.radius * 2f, Random.Range(chunk.normalPlatform.gapRange.x, chunk.normalPlatform.gapRange.y)), 0f, 0f);
                // Top-right corner, read by the next platform's height cap and by the gap hazards.
                lastPlatformCorner = platformRect.anchoredPosition + rectSize * 0.5f;

                goPlatform.GetComponent<Platform>().fixate();
                platformIterator++;
            } else if(ticket.identifier == chunk.liftPlatform.ticket.identifier) {
                //lift platform
                
                GameObject goPlatform = Instantiate(currentTheme.liftPlatformPrefab, platformAnchor, Quaternion.identity) as GameObject;
                goPlatform.transform.SetParent(platformsLayer.transform, false);

                float trackHeight = Random.Range(chunk.liftPlatform.trackHeightRange.x, chunk.liftPlatform.trackHeightRange.y);
                // The lift's box is tall enough for its base height plus the whole track it
                // travels.
                rectSize = new Vector2(Random.Range(chunk.liftPlatform.widthRange.x, chunk.liftPlatform.widthRange.y), platformPostHeight + Random.Range(chunk.liftPlatform.heightRange.x, chunk.liftPlatform.heightRange.y) + trackHeight);

                float hDiff = Mathf.Lerp(heightDifferenceMultiplierRange.x, heightDifferenceMultiplierRange.y, (float)platformIterator / levelChunk.heightDifferenceMultiplierSpread) * liftplatformHeightDifference;
                if(platformIterator > 0 && fixLiftPlatformHeightDifference && rectSize.y - lastPlatformCorner.y > hDiff) { //dont let the paltforms be too high
                    rectSize.y = Mathf.Max(platformPostHeight, lastPlatformCorner.y + hDiff);
                    // When capped, the track shrinks by the same multiplier used for the rise.
                    trackHeight *= Mathf.Lerp(heightDifferenceMultiplierRange.x, heightDifferenceMultiplierRange.y, (float)platformIterator / levelChunk.heightDifferenceMultiplierSpread);
                }

                platformRect.sizeDelta = rectSize;
                platformRect.anchoredPosition = new Vector2(platformAnchor.x, platformAnchor.y + (rectSize.y * 0.5f));

                if(platformIterator == 0) { //set the spawn position
                    spawnPosition = new Vector3(platformAnchor.x, platformAnchor.y + rectSize.y + Pipeline.instance.player.circleCollider.radius + 0.01f);
                    platformAnchor -= new Vector3(rectSize.x * 0.5f, 0f, 0f);
                } else {
                    platformRect.anchoredPosition += new Vector2(rectSize.x * 0.5f, 0f);

                    //spawn goop
                    spawnGoop(platformRect, lastPlatformCorner, gapTicket);
                    if(levelChunk.spawnPitHazards || chunkIterator >= 1) {
                        spawnPitHazard(chunk, platformRect, lastPlatformCorner);
                    }
                }

                Platform platformScript = goPlatform.GetComponent<Platform>();
                platformScript.type = Platform.PlatformType.Lift;
                // Upper stop at the box centre plus the larger of platformPostHeight and half the
                // height; the lower stop is trackHeight below it. Both take z from the prefab.
                platformScript.liftProperties.positionA = new Vector3(platformRect.anchoredPosition.x, platformRect.anchoredPosition.y + Mathf.Max(platformPostHeight, rectSize.y * 0.5f), currentTheme.liftPlatformPrefab.transform.position.z);
                platformScript.liftProperties.positionB = new Vector3(platformRect.anchoredPosition.x, platformScript.liftProperties.positionA.y - trackHeight, currentTheme.liftPlatformPrefab.transform.position.z);
                platformScript.liftProperties.travelTime = Random.Range(chunk.liftPlatform.speedRange.x, chunk.liftPlatform.speedRange.y);
                platformScript.liftProperties.stopTime = chunk.liftPlatform.stopTime;
                // Random.Range on ints leaves out its upper bound, so this is true for 1 of the 6
                // values 0..5.
                platformScript.liftProperties.aimForA = (Random.Range(0, 6) == 1 ? true : false); //rare chance
                goPlatform.transform.position = platformRect.anchoredPosition;
                goPlatform.GetComponent<BoxCollider2D>().size = rectSize;

                platformAnchor += new Vector3(rectSize.x + Mathf.Max(player.circleCollider.radius * 2f, Random.Range(chunk.liftPlatform.gapRange.x, chunk.liftPlatform.gapRange.y)), 0f, 0f);
                lastPlatformCorner = platformRect.anchoredPosition + rectSize * 0.5f;

                platformScript.fixate();
                platformIterator++;
            } else if(ticket.identifier == chunk.collapsiblePlatform.ticket.identifier) {
                //collapsible platform
                
                GameObject goPlatform = Instantiate(currentTheme.collapsiblePlatformPrefab, platformAnchor, Quaternion.identity) as GameObject;
                goPlatform.transform.SetParent(platformsLayer.transform, false);

                rectSize = new Vector2(Random.Range(chunk.collapsiblePlatform.widthRange.x, chunk.collapsiblePlatform.widthRange.y), platformPostHeight + Random.Range(chunk.collapsiblePlatform.heightRange.x, chunk.collapsiblePlatform.heightRange.y));

                // Same height cap as normal platforms, with the collapsing rise limit.
                float hDiff = Mathf.Lerp(heightDifferenceMultiplierRange.x, heightDifferenceMultiplierRange.y, (float)platformIterator / levelChunk.heightDifferenceMultiplierSpread) * collapsingplatformHeightDifference;
                if(platformIterator > 0 && fixCollapsingPlatformHeightDifference && rectSize.y - lastPlatformCorner.y > hDiff) { //dont let the paltforms be too high
                    rectSize.y = Mathf.Max(platformPostHeight, lastPlatformCorner.y + hDiff);
                }

                platformRect.sizeDelta = rectSize;
                platformRect.anchoredPosition = new Vector2(platformAnchor.x, platformAnchor.y + (rectSize.y * 0.5f));

                if(platformIterator == 0) { //set the spawn position
                    spawnPosition = new Vector3(platformAnchor.x, platformAnchor.y + rectSize.y + Pipeline.instance.player.circleCollider.radius + 0.01f);
                    platformAnchor -= new Vector3(rectSize.x * 0.5f, 0f, 0f);
                } else {
                    platformRect.anchoredPosition += new Vector2(rectSize.x * 0.5f, 0f);

                    //spawn goop
                    spawnGoop(platformRect, lastPlatformCorner, gapTicket);
                    if(levelChunk.spawnPitHazards || chunkIterator >= 1) {
                        spawnPitHazard(chunk, platformRect, lastPlatformCorner);
                    }
                }
                
                Platform platformScript = goPlatform.GetComponent<Platform>();
                platformScript.type = Platform.PlatformType.Collapsible;
                // Each collapsible platform gets its own collapse speed and trigger delay from the
                // chunk's ranges; the shake settings are shared from the chunk.
                platformScript.collapseProperties.speed = Random.Range(chunk.collapsiblePlatform.speedRange.x, chunk.collapsiblePlatform.speedRange.y);
                platformScript.collapseProperties.triggerTime = Random.Range(chunk.collapsiblePlatform.triggerTimeRange.x, chunk.collapsiblePlatform.triggerTimeRange.y);
                platformScript.collapseProperties.triggerShaker = chunk.collapsiblePlatform.triggerShake;
                platformScript.collapseProperties.collapseShaker = chunk.collapsiblePlatform.collapseShake;
                goPlatform.transform.position = platformRect.anchoredPosition;
                goPlatform.GetComponent<BoxCollider2D>().size = rectSize;

                platformAnchor += new Vector3(rectSize.x + Mathf.Max(player.circleCollider.radius * 2f, Random.Range(chunk.collapsiblePlatform.gapRange.x, chunk.collapsiblePlatform.gapRange.y)), 0f, 0f);
                lastPlatformCorner = platformRect.anchoredPosition + rectSize * 0.5f;

                goPlatform.GetComponent<Platform>().fixate();
                platformIterator++;
            }
        }

        // Records progress. Once the chunk's count is reached the index resets and the queue
        // clears, which lets generateNextChunk start the next chunk; a chunk with zero platforms
        // clears at once.
        generationIterator = Mathf.Min(generationIterator + progressChunkMaxIteration, chunk.platformCount);
        if(generationIterator >= chunk.platformCount) {
            generationIterator = 0;
            queuedChunk = null;
        }
    }

    /// <summary>
    /// Makes two independent draws, so a platform can get gap goop, goop over itself, both or
    /// neither.
    /// </summary>
    private void spawnGoop(RectTransform platformRect, Vector2 lastPlatformCorner, RandomLottery.LotteryTicket gapTicket) {
        //spawn goop
        if(RandomLottery.raffle(gapTicket)) {
            // Top-left corner of the new platform.
            Vector2 anchor = new Vector2(platformRect.anchoredPosition.x - platformRect.sizeDelta.x * 0.5f, platformRect.anchoredPosition.y + platformRect.sizeDelta.y * 0.5f);
            float highestCorner = Mathf.Max(anchor.y, lastPlatformCorner.y);
            // Midway in x between the previous top-right corner and the new top-left corner,
            // placed above the higher of the two tops.
            float projectedLeftPosition = lastPlatformCorner.x + (anchor.x - lastPlatformCorner.x) * 0.5f;

            GameObject goGoop = Instantiate(goopProperties.goopPrefab,
                new Vector3(projectedLeftPosition, highestCorner + Random.Range(goopProperties.gapHeightRange.x, goopProperties.gapHeightRange.y), 0f), Quaternion.identity) as GameObject;
            goGoop.transform.SetParent(entitiesLayer.transform, false);
        }
        if(RandomLottery.raffle(goopProperties.platformTicket)) {
            float startposX = platformRect.anchoredPosition.x + platformRect.sizeDelta.x * 0.5f;
            float offsetX = -1f;
            // Half the time the goop is measured from the left edge going right instead of from
            // the right edge going left.
            if(Random.Range(0, 2) == 1) {
                offsetX = 1f;
                startposX = platformRect.anchoredPosition.x - platformRect.sizeDelta.x * 0.5f;
            }
            // Both the offset along the platform and the height above its top are clamped to the
            // platform's width and height, so the goop stays over the platform.
            Vector3 pos = new Vector3(startposX + offsetX * Mathf.Min(Random.Range(goopProperties.platformWidthRange.x, goopProperties.platformWidthRange.y), platformRect.sizeDelta.x), platformRect.anchoredPosition.y + platformRect.sizeDelta.y * 0.5f + Mathf.Min(Random.Range(goopProperties.platformHeightRange.x, goopProperties.platformHeightRange.y), platformRect.sizeDelta.y), 0f);
            GameObject goGoop = Instantiate(goopProperties.goopPrefab, pos, Quaternion.identity) as GameObject;
            goGoop.transform.SetParent(entitiesLayer.transform, false);
        }
    }

    /// <summary>
    /// Puts a hazard in the gap midway between the two platforms, starting at the player's
    /// verticalKill height.
    /// </summary>
    private void spawnPitHazard(ChunkProperties chunk, RectTransform platformRect, Vector2 lastPlatformCorner) {
        //spawn pit hazard
        if(RandomLottery.raffle(chunk.pitHazard.ticket)) {
            Vector2 anchor = new Vector2(platformRect.anchoredPosition.x - platformRect.sizeDelta.x * 0.5f, platformRect.anchoredPosition.y + platformRect.sizeDelta.y * 0.5f);
            float highestCorner = Mathf.Max(anchor.y, lastPlatformCorner.y);
            float projectedLeftPosition = lastPlatformCorner.x + (anchor.x - lastPlatformCorner.x) * 0.5f;

            GameObject goPitHazard = Instantiate(currentTheme.pitHazardPrefab,
                new Vector3(projectedLeftPosition, player.grounding.verticalKill, 0f), Quaternion.identity) as GameObject;
            goPitHazard.transform.SetParent(entitiesLayer.transform, false);

            PitHazard pitHazardScript = goPitHazard.GetComponent<PitHazard>();
            // The hazard's target height is measured from the higher of the two neighbouring tops.
            pitHazardScript.goalHeight = highestCorner + Random.Range(chunk.pitHazard.heightRange.x, chunk.pitHazard.heightRange.y);
            pitHazardScript.speed = Random.Range(chunk.pitHazard.speedRange.x, chunk.pitHazard.speedRange.y);
            pitHazardScript.triggerTime = Random.Range(chunk.pitHazard.triggerTimeRange.x, chunk.pitHazard.triggerTimeRange.y);
        }
    }

    /// <summary>
    /// Clears the player's grounded flag first, then calls fixate on each platform in the platforms
    /// list.
    /// </summary>
    public void fixate() {
        //dont let the player jump in the air and be at the bottom
        if(player.grounding.grounded) {
            player.grounding.grounded = false;
        }

        foreach(Platform platform in platforms) {
            platform.fixate();
        }
    }

    [System.Serializable]
    public class GoopProperties {
        public GameObject goopPrefab;
        public RandomLottery.LotteryTicket gapTicket, platformTicket;
        public Vector2 gapHeightRange = new Vector2(4f, 7f);
        public Vector2 platformWidthRange = new Vector2(1f, 4f), platformHeightRange = new Vector2(1f, 4f);
    }

    [System.Serializable]
    public class Theme {
        public string name = "Untitled";
        public GameObject backgroundPrefab;
        public GameObject normalPlatformPrefab;
        public GameObject liftPlatformPrefab;
        public GameObject collapsiblePlatformPrefab;
        public GameObject pitHazardPrefab;
        public string sound_bottomScreen;
        public Sprite[] preLoadSprites;
    }

    [System.Serializable]
    public class ChunkProperties {
        public int platformCount;
        [System.Serializable]
        public class NormalPlatform {
            public RandomLottery.LotteryTicket ticket;
            public Vector2 widthRange = new Vector2(6f, 12f);
            public Vector2 heightRange = new Vector2(0f, 5f);
            public Vector2 gapRange = new Vector2(4f, 6.5f);
        }
        public NormalPlatform normalPlatform;
        [System.Serializable]
        public class LiftPlatform {
            public RandomLottery.LotteryTicket ticket;
            public Vector2 widthRange = new Vector2(6f, 12f);
            public Vector2 heightRange = new Vector2(0f, 5f);
            public Vector2 gapRange = new Vector2(4f, 6.5f);
            /// <summary>
            /// Vertical travel of a lift, added to its box height.
            /// </summary>
            public Vector2 trackHeightRange = new Vector2(4f, 7f);
            public Vector2 speedRange = new Vector2(2f, 3.5f);
            public float stopTime = 2f;
        }
        public LiftPlatform liftPlatform;
        [System.Serializable]
        public class CollapsiblePlatform {
            public RandomLottery.LotteryTicket ticket;
            public Vector2 widthRange = new Vector2(6f, 12f);
            public Vector2 heightRange = new Vector2(0f, 5f);
            public Vector2 gapRange = new Vector2(4f, 6.5f);
            public Vector2 speedRange = new Vector2(1f, 1.5f);
            public Vector2 triggerTimeRange = new Vector2(2f, 2.5f);
            public Shaker triggerShake, collapseShake;
        }
        public CollapsiblePlatform collapsiblePlatform;
        [System.Serializable]
        public class PitHazard {
            public RandomLottery.LotteryTicket ticket;
            public Vector2 heightRange = new Vector2(4f, 8f);
            public Vector2 speedRange = new Vector2(15f, 20f);
            public Vector2 triggerTimeRange = new Vector2(0f, 1f);
        }
        public PitHazard pitHazard;
    }

    [System.Serializable]
    public class LevelChunkProperties {
        public float normalplatformHeightDifference;
        public float liftplatformHeightDifference;
        public float collapsingplatformHeightDifference;
        public bool spawnPitHazards, spawnLiftPlatforms, spawnCollapsiblePlatforms;
        public RandomLottery.LotteryTicket goopGapTicket;
        [Tooltip("Spread 0-100% over this many platforms")]
        public int heightDifferenceMultiplierSpread;
    }
}

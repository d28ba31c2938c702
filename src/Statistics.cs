/*
 * Builds one statistics entry from a JSON token. It reads the type, the count and an update time
 * in milliseconds, then takes the header image from the matching StatisticsDataWrapper entry.
 * Music-based types look up the music to get its name and its album's small image; the card-level
 * type deserializes a card. Preload queues under a caller-given key the images that those branches
 * filled in.
 */
using Ext;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json.Linq;
using System;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra {
    public class Statistics {
        public Statistics(JToken token) {
            short type = token["type"].Value<short>();
            int count = token["count"].Value<int>();

            // Milliseconds, converted to a DateTime below.
            long updateMs = token["updatedAt"].Value<long>();

            StatisticsDataWrapper.Data data = StatisticsDataWrapper.GetData(type);

            // The raw short is cast as is; values outside the switch cases leave the
            // target-related members unset.
            Type = (StatisticsType)type;
            Count = count;
            UpdatedTime = updateMs.MsToDateTime();

            HeaderPath = data.HeaderImagePath;

            switch(Type) {
            case StatisticsType.BestScore:
            case StatisticsType.MostPlayedMusic:
            case StatisticsType.HighestComboCount:
                // Read as a nullable short so a null target leaves AlbumPath and MusicName null
                // instead of failing; an unknown music code does the same.
                short? music_code = token["target"].Value<short?>();
                if(music_code != null) {
                    var data_music = MusicDataWrapper.GetData(music_code.Value);

                    if(data_music != null) {
                        AlbumPath = data_music.Album.ImageSmallPath;
                        MusicName = data_music.MusicName;
                    }
                }
                break;
            case StatisticsType.HighestCardLevel:
                // Only this type fills Card. Other types leave it null, so ThemeName and
                // ArtistName return empty strings.
                CardEntity entity = token["target"].ToObject<CardEntity>();
                if(entity != null) {
                    Card = new Card(entity);
                }
                break;
            }
        }

        public StatisticsType Type {
            get; private set;
        }

        public DownloadPath HeaderPath {
            get; private set;
        }

        public int Count {
            get; private set;
        }

        public DateTime UpdatedTime {
            get; private set;
        }

        public Card Card {
            get; private set;
        }

        public string ThemeName {
            get { return Card != null? Card.ThemeName : string.Empty; }
        }

        public string ArtistName {
            get { return Card != null ? Card.ArtistName : string.Empty; }
        }

        public DownloadPath AlbumPath {
            get; private set;
        }

        public string MusicName {
            get; private set;
        }

        public void Preload(string key) {
            PreloadControl.AddDownloadPath(key, HeaderPath);

            switch(Type) {
            // The header is queued for every type; the rest follows the same type split as the
            // constructor.
            case StatisticsType.BestScore:
            case StatisticsType.MostPlayedMusic:
            case StatisticsType.HighestComboCount:
                PreloadControl.AddDownloadPath(key, AlbumPath);
                break;
            case StatisticsType.HighestCardLevel:
                // Card is only set when the target was present, so a HighestCardLevel
                // record without one has no card images to queue.
                if(Card != null) {
                    Card.Preload(key, false);
                }
                break;
            }
        }
    }
}

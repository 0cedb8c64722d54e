/*
 * Turns one media entry from a JSONObject into a flat record of titles, file names, sizes and two
 * locations per file. One location is a path under the app's persistent data folder, and the other
 * is built from Config.instance.filePath. Numbers are read through n and strings through str. The
 * three directional audio tracks are read only when the entry flags 3D audio. Otherwise their
 * fields keep their defaults: null strings and zero sizes.
 */
using UnityEngine;

namespace Quatelix
{
    public class ModelMedia
    {

        public int id;
        public string title1Name;
        public string title2TName;
        public string title2BName;
        public string backgroundFileName;
        public string backgroundLocalPath;
        public string backgroundOnlinePath;
        public string videoFileName;
        public float videoFileSize;
        public string videoLocalPath;
        public string videoOnlinePath;
        public float videoFOV;

        public bool isAudio3D;

        public string audioLeftFileName;
        public float audioLeftFileSize;
        public string audioLeftLocalPath;
        public string audioLeftOnlinePath;

        public string audioRightFileName;
        public float audioRightFileSize;
        public string audioRightLocalPath;
        public string audioRightOnlinePath;

        public string audioBackFileName;
        public float audioBackFileSize;
        public string audioBackLocalPath;
        public string audioBackOnlinePath;

        public ModelMedia(JSONObject media)
        {

            Debug.Log(_GetLocalPath(""));
            Debug.Log(_GetOnlinePath(""));

            // n holds the number as a float, and the cast drops any fraction, so 7.0 gives 7.
            this.id = (int)media["id"].n;
            this.title1Name = media["title1Name"].str;
            this.title2TName = media["title2TName"].str;
            this.title2BName = media["title2BName"].str;
            this.backgroundFileName = media["backgroundFileName"].str;
            this.backgroundLocalPath = _GetLocalPath(this.backgroundFileName);
            this.backgroundOnlinePath = _GetOnlinePath(this.backgroundFileName);
            this.videoFileName = media["videoFileName"].str;
            this.videoFileSize = media["videoFileSize"].n;
            this.videoLocalPath = _GetLocalPath(this.videoFileName);
            this.videoOnlinePath = _GetOnlinePath(this.videoFileName);
            this.videoFOV = media["videoFOV"].n;

            // Any nonzero value counts as 3D audio, so 1 and 2 both give true.
            this.isAudio3D = media["isAudio3D"].n == 0 ? false : true;

            // Entries without 3D audio need no audioLeft, audioRight or audioBack keys, because
            // those keys are read only inside this block.
            if (this.isAudio3D == true)
            {

                this.audioLeftFileName = media["audioLeftFileName"].str;
                this.audioLeftFileSize = media["audioLeftFileSize"].n;
                this.audioLeftLocalPath = _GetLocalPath(this.audioLeftFileName);
                this.audioLeftOnlinePath = _GetOnlinePath(this.audioLeftFileName);

                this.audioRightFileName = media["audioRightFileName"].str;
                this.audioRightFileSize = media["audioRightFileSize"].n;
                this.audioRightLocalPath = _GetLocalPath(this.audioRightFileName);
                this.audioRightOnlinePath = _GetOnlinePath(this.audioRightFileName);

                this.audioBackFileName = media["audioBackFileName"].str;
                this.audioBackFileSize = media["audioBackFileSize"].n;
                this.audioBackLocalPath = _GetLocalPath(this.audioBackFileName);
                this.audioBackOnlinePath = _GetOnlinePath(this.audioBackFileName);
            }

        }

        private string _GetLocalPath(string fileName)
        {
            // A slash is inserted, so clip.mp4 becomes persistentDataPath followed by /clip.mp4.
            return Application.persistentDataPath + "/" + fileName;
        }

        private string _GetOnlinePath(string fileName)
        {

            // No separator is added here, so the result is filePath and the file name joined
            // exactly as given.
            return Config.instance.filePath + fileName;
        }

    }

}

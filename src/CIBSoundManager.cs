/*
 * Keeps a list of AudioSource components taken from game objects and plays them by list index. One
 * track at a time is tracked as the current one, which play, stop and
 * set_volume_playing_audiosource act on, while one-shot sounds play beside it without changing it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CIBSoundManager {

    //配列じゃないとidが記録できない

    private List<AudioSource> audios = new List<AudioSource>();

    private int playing = -1;

    public CIBSoundManager() {

    }

    public int pushback_sound(GameObject audiosource_attached) {
        AudioSource audio = audiosource_attached.GetComponent<AudioSource>();
        // Objects without an AudioSource are not added and get -1 instead of an id.
        if (audio == null) { return -1; }
        audios.Add(audio);
        // The id is the source's position in the list, and nothing is ever removed, so ids stay
        // valid.
        return audios.Count - 1;
    }

    //音を再生。すでに再生中であれば、そちらを止める。既に同じ音を再生中の場合は、最初から再生
    public void play(int id, bool loop=false, float volume=1.0f) {
        
        // Asking again for the looping track already playing leaves it running; any other request
        // stops the current track and starts from the beginning.
        if (id == playing) {
            if (loop == true) {
                return;
            }
        }
        if (playing != -1) {
            audios[playing].Stop();            
        }
        audios[id].loop   = loop;
        audios[id].volume = volume;
        audios[id].Play();
        playing = id;
    }

    public void set_volume_playing_audiosource(float volume) {
        if (playing == -1) { return; }
        audios[playing].volume = volume;
    }

    //再生中の音声を停止
    public void stop() {
        if (playing == -1) {
            return;
        }
        audios[playing].Stop();        
        playing = -1;
    }

    //ワンショット再生
    public void play_oneshot(int id) {
        // Plays the source's own clip over whatever that source is playing, and leaves the tracked
        // current id untouched.
        audios[id].PlayOneShot(audios[id].clip);
    }

    //現在再生中のidを取得
    public int id_playing() {
        return playing;
    }

}

/*
 * Plays a sound when this object collides, choosing the source by the other object's name. At
 * start it spawns a shadow object 3 units below and gives that object's shadowfollower this object
 * to follow.
 */
using UnityEngine;

[System.Serializable]
public class collisonsound : MonoBehaviour {
    public AudioSource audio1;
    public AudioSource audio2;
    public AudioSource audio3;
    public AudioSource audio4;

    public GameObject shadowpref;
    private GameObject shadowclone;

    public virtual void Start() {
        this.shadowclone = (GameObject) Instantiate( shadowpref, new Vector3(this.gameObject.transform.position.x, (this.gameObject.transform.position.y-3), this.gameObject.transform.position.z), Quaternion.Euler(0, 0, 0) );
        shadowfollower shadowclonescript = (shadowfollower) this.shadowclone.GetComponent("shadowfollower");
        shadowclonescript.followobj = this.gameObject;
    }
    
    public virtual void OnCollisionEnter( Collision theCollision ) {

        // Hitting an object with the same name, such as another copy of the same prefab, plays
        // audio1 or audio2 at random. Random.Range with int bounds excludes the upper one, so it
        // yields only 1 or 2.
        if ( theCollision.gameObject.name == this.gameObject.name ) {
            int randomnumber = Random.Range(1,3);
            if ( randomnumber == 1) {
                this.audio1.Play();
            } else if ( randomnumber == 2 ) {
                this.audio2.Play();
            }
            Debug.Log( "S2" );
        } else if ( theCollision.gameObject.name == "export" ){
            this.audio4.Play();
            Debug.Log( "S1" );
        } else if ( theCollision.gameObject.name == "colliderunten" ){
            Debug.Log( "SO" );
            this.audio4.Play();
        }

    }

 }

/*
 * Shows one sign-in day card in one of four states: 0 unsigned, 1 signed with the sign2 animation,
 * 2 reward box, 3 opened box. SetSignStatus hides all four views first, so any other value leaves
 * the card blank, and only state 1 enables the animator.
 */
using UnityEngine;

public class SignNode : MonoBehaviour {
	
	public GameObject btn_signed;
	public GameObject btn_nosign;
	public GameObject btn_box;
	public GameObject btn_boxopen;
	private Animator _animator;
	private int _status = 0;
	// Use this for initialization
	void Start () {
	}

	void Awake(){

	}

	public void SetSignStatus(int status){
		_status = status;
		btn_signed.SetActive(false);
		btn_boxopen.SetActive(false);
		btn_nosign.SetActive(false);
		btn_box.SetActive(false);
		_animator = GetComponent<Animator>();
		if(_status == 0){
			btn_nosign.SetActive(true);
			_animator.enabled = false;
		}else if(_status == 1){
			btn_signed.SetActive(true);
			_animator.enabled = true;
			_animator.Play("sign2");
		}else if(_status == 2){
			btn_box.SetActive(true);
			_animator.enabled = false;
		}else if(_status == 3){
			btn_boxopen.SetActive(true);
			_animator.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {	
	}


}

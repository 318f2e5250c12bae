/*
 * Makes a UI Image pulse by tweening a working color's red, green and blue channels toward a start
 * color and back without end, copying that color onto the Image every frame. SetColor needs Start
 * to have found the Image first; KillTweens stops all three channels, and the state checks read
 * the red tween alone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressFlash : MonoBehaviour
{
    Color _startColor_;
    Color _colorOper_;
    Image _pImg_;
    Tweener _colorTweenR_;
    Tweener _colorTweenG_;
    Tweener _colorTweenB_;

    public void SetStartColor(Color color) { _startColor_ = color; }
    public void SetColor(Color color) { _colorOper_ = color; _pImg_.color = _colorOper_; }
    public void StartFlash(float speed)
    {
        // A loop count of -1 repeats forever, and with yoyo, speed is the seconds for one leg
        // toward the start color.
        _colorTweenR_ = DOTween.To(() => _colorOper_.r, (x) => _colorOper_.r = x, _startColor_.r, speed).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo); ;
        _colorTweenG_ = DOTween.To(() => _colorOper_.g, (x) => _colorOper_.g = x, _startColor_.g, speed).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        _colorTweenB_ = DOTween.To(() => _colorOper_.b, (x) => _colorOper_.b = x, _startColor_.b, speed).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }
    public void KillTweens(bool kill = false)
    {
        _colorTweenR_.Kill(kill);
        _colorTweenG_.Kill(kill);
        _colorTweenB_.Kill(kill);
        _colorTweenR_ = null;
    }

    public bool IsFlashing()
    {
        return _colorTweenR_ == null ? false : _colorTweenR_.IsActive();
    }
    public bool IsStopped()
    {
        return _colorTweenR_ == null ? true : false;
    }
    void Start()
    {
        _pImg_ = GetComponent<Image>();
    }
    void Update()
    {
        if (_colorTweenR_ != null)
            if (_colorTweenR_.IsActive()) _pImg_.color = _colorOper_;
    }
}

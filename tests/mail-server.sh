#!/usr/bin/env bash
# Starts a throw-away Dovecot (Debian packages dovecot-pop3d, dovecot-imapd) for the MailPopper tests:
# POP3 on 127.0.0.1:11110 and IMAP on 127.0.0.1:11143, plain text, one user "popper" / "popper-secret"
# whose Maildir is /tmp/popper-mail/popper/Maildir (the tests drop messages into its new/ folder).
# Usage: bash tests/mail-server.sh [stop]
set -euo pipefail
base=/tmp/popper-mail
if [ "${1:-}" = stop ]; then
  [ -f $base/dovecot.conf ] && dovecot -c $base/dovecot.conf stop || true
  exit 0
fi
command -v dovecot >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq dovecot-pop3d dovecot-imapd >/dev/null; }
(exec 3<>/dev/tcp/127.0.0.1/11110) 2>/dev/null && exit 0
mkdir -p $base/run $base/popper/Maildir/{new,cur,tmp}
chmod -R 0777 $base/popper
uid=$(id -u nobody); gid=$(id -g nobody)
echo "popper:{PLAIN}popper-secret:$uid:$gid::$base/popper" > $base/passwd
cat > $base/dovecot.conf <<CONF
base_dir = $base/run
state_dir = $base/run
log_path = $base/dovecot.log
protocols = pop3 imap
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
first_valid_uid = 1
mail_location = maildir:~/Maildir
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = $base/passwd
}
userdb {
  driver = passwd-file
  args = $base/passwd
}
service pop3-login {
  inet_listener pop3 {
    port = 11110
  }
}
service imap-login {
  inet_listener imap {
    port = 11143
  }
  inet_listener imaps {
    port = 0
  }
}
service stats {
  unix_listener stats-reader {
    mode = 0666
  }
  unix_listener stats-writer {
    mode = 0666
  }
}
CONF
dovecot -c $base/dovecot.conf
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/11110) 2>/dev/null && exit 0; sleep 0.1; done
echo "dovecot did not start, see $base/dovecot.log" >&2; exit 1
